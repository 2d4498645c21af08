/*
 * Runs the built wishlist and makeBDAV programs as dotnet child processes and checks the files and
 * output they leave in fresh temporary folders. Run supplies those folders, a launcher that
 * returns the exit code and captured stdout, and a helper that writes sample files and a wishlist
 * naming them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public static class Run {
	public static string Temp() {
		return Directory.CreateTempSubdirectory().FullName;
	}

	public static (int, string) Program(string dll, params string[] args) {
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
		foreach (string arg in args) psi.ArgumentList.Add(arg);
		using (Process p = Process.Start(psi)) {
			// Reads all of stdout before waiting, so a full pipe cannot stall the child before it
			// exits.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return (p.ExitCode, output);
		}
	}

	public static string Wishlist(string dir, params string[] names) {
		// Each wishlist line is a full path followed by a tab, with no title.
		string[] lines = names.Select(n => Path.Combine(dir, n) + "\t").ToArray();
		foreach (string n in names) File.WriteAllText(Path.Combine(dir, n), "bytes of " + n);
		File.WriteAllLines(Path.Combine(dir, "wishlist.txt"), lines);
		return Path.Combine(dir, "wishlist.txt");
	}
}

public class WishlistTests {
	[Fact]
	public void AppendsOneLinePerRunBesideFirstFile() {
		string dir = Run.Temp();
		string a = Path.Combine(dir, "a.m2ts"), b = Path.Combine(dir, "b.m2ts");
		Assert.Equal(0, Run.Program("wishlist.dll", a, "title").Item1);
		Assert.Equal(0, Run.Program("wishlist.dll", b).Item1);
		// The first run's title sits between tabs, while the second run, given no title, leaves
		// only the trailing tab.
		Assert.Equal(new[] { a + "\ttitle\t", b + "\t" }, File.ReadAllLines(Path.Combine(dir, "wishlist.txt")));
	}
}

public class MakeBDAVTests {
	[Fact]
	public void CopiesEachExistingM2tsInOrder() {
		string dir = Run.Temp();
		// Only a.m2ts and b.m2ts should become 00001 and 00002, with b.ts and the missing entry
		// appended next skipped.
		string list = Run.Wishlist(dir, "a.m2ts", "b.ts", "b.m2ts");
		File.AppendAllText(list, Path.Combine(dir, "missing.m2ts") + "\t\n");
		var (code, output) = Run.Program("makeBDAV.dll", list);
		Assert.Equal(0, code);
		Assert.Equal("bytes of a.m2ts", File.ReadAllText(Path.Combine(dir, "BDAV", "STREAM", "00001.m2ts")));
		Assert.Equal("bytes of b.m2ts", File.ReadAllText(Path.Combine(dir, "BDAV", "STREAM", "00002.m2ts")));
		Assert.Contains("chotBDAV stand-in: " + Path.Combine(dir, "b.m2ts") + " " + Path.Combine(dir, "BDAV") + " 2\n", output);
		// Splitting yields one more piece than matches, so this requires exactly two marker lines.
		Assert.Equal(2, output.Split("chotBDAV stand-in").Length - 1);
	}

	[Fact]
	public void WritesUnderOutDirFromIni() {
		string dir = Run.Temp(), outDir = Run.Temp();
		string ini = Path.Combine(AppContext.BaseDirectory, "makeBDAV.ini");
		File.WriteAllText(ini, "OUT_DIR: " + outDir + "\n");
		try {
			Assert.Equal(0, Run.Program("makeBDAV.dll", Run.Wishlist(dir, "a.m2ts")).Item1);
		} finally {
			// The ini sits beside the shared test binaries, so it is removed even on failure to
			// keep OUT_DIR out of other runs.
			File.Delete(ini);
		}
		Assert.True(File.Exists(Path.Combine(outDir, "BDAV", "STREAM", "00001.m2ts")));
		Assert.False(Directory.Exists(Path.Combine(dir, "BDAV")));
	}

	[Fact]
	public void RefusesExistingBDAV() {
		string dir = Run.Temp();
		Directory.CreateDirectory(Path.Combine(dir, "BDAV"));
		var (code, output) = Run.Program("makeBDAV.dll", Run.Wishlist(dir, "a.m2ts"));
		Assert.Equal(1, code);
		Assert.Contains("Remove BDAV folder from work folder", output);
		// The BDAV folder that was already there must still be empty afterwards.
		Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir, "BDAV")));
	}
}
