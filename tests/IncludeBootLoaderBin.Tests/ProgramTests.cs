/*
 * Runs the built merge program end to end through dotnet against a private temporary folder, then
 * checks what it wrote and printed. xUnit creates a new instance per test, so each test gets its
 * own folder with a release/exe subfolder, and Dispose deletes it recursively. The tests cover the
 * merged bytes, the help text for too few arguments, and the error message when either input is
 * missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace IncludeBootLoader.Tests {
  public class ProgramTests : IDisposable {
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public ProgramTests() {
      Directory.CreateDirectory(Path.Combine(folder, "release", "exe"));
    }

    public void Dispose() {
      Directory.Delete(folder, true);
    }

    // Runs the built program as the post-build step does. Standard input is redirected,
    // so Console.ReadKey throws instead of waiting for a key. Returns what it printed.
    string Run(params string[] args) {
      ProcessStartInfo start = new ProcessStartInfo("dotnet");
      start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "IncludeBootLoaderBin.dll"));
      foreach (string arg in args) start.ArgumentList.Add(arg);
      start.RedirectStandardInput = true;
      start.RedirectStandardOutput = true;
      start.RedirectStandardError = true;
      using (Process process = Process.Start(start)) {
        string output = process.StandardOutput.ReadToEnd();
        // Standard error is read and discarded so its redirected pipe is drained before waiting
        // for exit.
        process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }

    [Fact]
    public void MergesBootloaderZerosAndApplication() {
      byte[] boot = { 1, 2, 3 };
      byte[] app = { 7, 8, 9, 10 };
      File.WriteAllBytes(Path.Combine(folder, "Boot.bin"), boot);
      File.WriteAllBytes(Path.Combine(folder, "release", "exe", "App.bin"), app);

      // Arguments are folder, application name and bootloader name: Boot.bin is read from the
      // folder root, App.bin from release/exe, and App_Boot.bin is written beside it.
      Run(folder, "App", "Boot");

      // Bootloader at offset 0, zeros up to 0x4000 (16384), then the application; with 4
      // application bytes the file is 16388 bytes.
      byte[] expected = new byte[0x4000 + app.Length];
      boot.CopyTo(expected, 0);
      app.CopyTo(expected, 0x4000);
      Assert.Equal(expected, File.ReadAllBytes(Path.Combine(folder, "release", "exe", "App_Boot.bin")));
    }

    [Fact]
    public void PrintsHelpWithFewerThanThreeParameters() {
      string output = Run(folder, "App");

      Assert.StartsWith("Dieses Programm kopiert die Bin-Dateien von Bootloader und Applikation", output);
    }

    [Theory]
    [InlineData("Boot.bin", "App.bin")]
    [InlineData("release/exe/App.bin", "Boot.bin")]
    public void ReportsMissingInputAndWritesNothing(string present, string missing) {
      // Only one input exists, and the message must name the other.
      File.WriteAllBytes(Path.Combine(folder, present), new byte[] { 1 });

      string output = Run(folder, "App", "Boot");

      Assert.StartsWith("The file could not be read:" + Environment.NewLine, output);
      Assert.Contains(missing, output);
      Assert.False(File.Exists(Path.Combine(folder, "release", "exe", "App_Boot.bin")));
    }
  }
}
