namespace wishlist {
	class Program {
		private static string HOME;
		private static string TARGET;
		static int Main(string[] args) {
			if (args.Length == 0) {
				return 0;
			}

			// The list file sits beside the first argument's path; a bare name yields an empty
			// directory, so the target becomes a root-level wishlist.txt.
			TARGET = System.IO.Path.GetDirectoryName(args[0]);
			TARGET += System.IO.Path.DirectorySeparatorChar + "wishlist.txt";

			System.IO.StreamWriter file;

			try
			{
				if (!System.IO.File.Exists(TARGET)) {
					file = System.IO.File.CreateText(TARGET);
				} else {
					file = System.IO.File.AppendText(TARGET);
				}
			} catch (System.Exception e) {
				System.Console.WriteLine(e.Message);
				// Waits for a key so the message stays visible before exiting with code 1.
				System.Console.ReadKey();
				return 1;
			}

			// Each argument, the first path included, is written with a trailing tab, so each run
			// appends one tab-separated line.
			foreach (string line in args) {
				file.Write(line);
				file.Write("\t");
			}

			file.WriteLine();
			file.Close();
			return 0;
		}
	}
}
