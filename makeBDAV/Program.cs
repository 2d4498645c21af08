/*
 * Reads a tab-separated list file and, for each line whose first field is an existing .m2ts file,
 * runs chotBDAV.exe from the program's own folder with that file, the output BDAV folder and a
 * running number, then copies the file into BDAV/STREAM under that number. The output root comes
 * from an OUT_DIR: line in makeBDAV.ini beside the executable, or otherwise from the list file's
 * folder. Exits with 1 on a bad argument, a missing chotBDAV.exe, an ini read error or an existing
 * BDAV folder.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace makeBDAV
{
	class Program
	{
		static Process mi_Process = null;
		private static string HOME;
		private static string WORK;
		private static bool HAVE_chotBDAV;
		static int Main(string[] args)
		{
			if (args.Length == 0 || Path.GetExtension(args[0]) != ".txt") {
				Console.WriteLine("usage: makeBDAV.exe wishlist.txt");
				Console.ReadKey();
				return 1;
			}
			if (!File.Exists(args[0])) {
				Console.WriteLine(string.Format("{0} not found", args[0]));
				Console.ReadKey();
				return 1;
			}
			
			HOME = AppDomain.CurrentDomain.BaseDirectory;
			if (File.Exists(HOME + "chotBDAV.exe")) {
				Console.WriteLine("HAVE chotBDAV.exe");
				HAVE_chotBDAV = true;
			}
			else {
				Console.WriteLine("You should have chotBDAV.exe");
				Console.ReadKey();
				return 1;
			}
			
			string def_line;
			StreamReader sr;

			if (File.Exists(HOME + "makeBDAV.ini")) {
				try {
					sr = File.OpenText(HOME + "makeBDAV.ini");
					while ((def_line = sr.ReadLine()) != null) {
						if (def_line.Contains("OUT_DIR:")) {
							// The value is taken after the first eight characters, so the key is
							// expected at the start of the line; if several lines match, the last
							// one wins.
							WORK = def_line.Substring("OUT_DIR:".Length);
							WORK = WORK.Trim();
							if (!WORK.EndsWith(Path.DirectorySeparatorChar))  {
								WORK += Path.DirectorySeparatorChar;
							}
						}

					}

				}
				catch (Exception ex) {
					Console.WriteLine(ex.Message);
					System.Threading.Thread.Sleep(2000);
					return 1;
				}
			}
			else {
				WORK = Path.GetDirectoryName(args[0]);
				if (!WORK.EndsWith(Path.DirectorySeparatorChar))  WORK += Path.DirectorySeparatorChar;
			}
			Console.WriteLine(@"-------------------------------
");

			if (Path.GetExtension(args[0]) == ".txt") {
				StreamReader sr2 = null;
				string line;
				// Counts only entries actually processed, starting at 1; skipped list lines do not
				// advance it.
				int LINE_NO = 1;
				// Stopping when BDAV already exists keeps output from an earlier run from mixing
				// with this one.
				if (!Directory.Exists(WORK + "BDAV")) {
					try {
						Directory.CreateDirectory(WORK + "BDAV");
					}
					catch (Exception ex) {
						Console.WriteLine(ex.Message);
						System.Threading.Thread.Sleep(2000);
						return 1;
					}
				}
				else {
					Console.WriteLine("Remove BDAV folder from work folder");
					System.Threading.Thread.Sleep(3000);
					return 1;
				}
				
				if (!Directory.Exists(Path.Combine(WORK, "BDAV", "STREAM"))) {
					try {
						Directory.CreateDirectory(Path.Combine(WORK, "BDAV", "STREAM"));
					}
					catch (Exception ex) {
						Console.WriteLine(ex.Message);
						System.Threading.Thread.Sleep(2000);
						return 1;
					}
				}
				
				sr2 = File.OpenText(args[0]);
				// Lines whose first field is not an existing file, or not .m2ts, are skipped
				// silently.
				while ((line = sr2.ReadLine()) != null) {
					string[] ss = line.Split('\t');
					if (ss.Length > 0) {
						if (File.Exists(ss[0])) {
							if (Path.GetExtension(ss[0]) == ".m2ts") {
								ProcessStartInfo psi = new ProcessStartInfo(HOME + "chotBDAV.exe", string.Format("\"{0}\" \"{1}\" {2}", ss[0], WORK + "BDAV", LINE_NO));
								mi_Process = Process.Start(psi);
								// Waiting lets the tool finish this entry before the copy and the
								// next number.
								mi_Process.WaitForExit();
								mi_Process = null;
								// The 00000 format pads to five digits, so LINE_NO 7 becomes
								// STREAM/00007.m2ts.
								string dest = string.Format("{0}{1:00000}{2}", Path.Combine(WORK, "BDAV", "STREAM") + Path.DirectorySeparatorChar, LINE_NO, ".m2ts");
								Console.WriteLine("Copying...{0}", ss[0]);
								try {
									File.Copy(ss[0], dest, true);
								}
								catch (Exception ex) {
									// A failed copy is only reported; the loop goes on and the
									// number still advances.
									Console.WriteLine(ex.Message);
								}
								Console.WriteLine("Cpied");
								LINE_NO++;
							}
						}
					}
				}
				sr2.Close();
			}
			return 0;
		}
	}
}
