/*
 * Joins a bootloader image and an application image into one binary file. The bootloader bytes
 * come first and are zero-padded to 0x4000 bytes, so the application always starts at offset
 * 0x4000. All three file paths are built from the command-line arguments.
 */
using System;
using System.IO;

namespace IncludeBootLoader {
  class Program {
    static void Main(string[] args) {
      // IncludeBootLoaderBin Programm destination_Path applictionBinfile bootloaderBinfile
      string applicationFile = "";
      string bootloaderFile = "";
      string projectPath = "";

      // Arguments are read by position, and any argument that is missing stays an empty string.
      if (args.GetLength(0) >= 1) projectPath = args[0];
      if (args.GetLength(0) >= 2) applicationFile = args[1];
      // With fewer than three arguments the usage text is printed and a key press awaited.
      // Execution then continues with the partial paths, and the resulting open failure is
      // reported by the catch block.
      if (args.GetLength(0) >= 3) {
        bootloaderFile = args[2];
      } else {
        Console.WriteLine("Dieses Programm kopiert die Bin-Dateien von Bootloader und Applikation");
        Console.WriteLine("in eine einzige Bin.Datei. Es ist für ein iar-Projekt konzipiert.");
        Console.WriteLine("Es erwartet drei Kommandozeilen-Parameter:");
        Console.WriteLine("1.\tDer Projektpfad des iar-Projektes ($PROJ_DIR$).");
        Console.WriteLine("In diesem Verzeichnis wird die Bin-Datei des Bootloaders erwartet.");
        Console.WriteLine("2.\tDer Name der Bin-Datei der Applikation, ohne Pfad und Erweiterung.");
        Console.WriteLine("Das Programm geht davon aus, dass sich diese Datei im Verzeichnis");
        Console.WriteLine("$PROJ_DIR$/release/exe befindet und die Erweiterung .bin hat.");
        Console.WriteLine("3.\tDer Name der Bin-Datei des Bootloaders ohne Pfad und Erweiterung.");
        Console.WriteLine("Das Programm geht davon aus, dass sich diese Datei im ");
        Console.WriteLine("Verzeichnis $PROJ_DIR$ befindet und die Erweiterung .bin hat.");
        Console.WriteLine("Die erzeugte zusammengesetzte Datei wird im Verzeichnis $PROJ-DIR$ gespeichert.");
        Console.WriteLine("Sie hat den Namen der Applikation ergänzt mit '_Boot'.");
        Console.WriteLine("Sie hat die Erweiterung '.bin'.");
        Console.WriteLine("");
        Console.WriteLine("Beispiel für die Kommandozeilenparameter:");
        Console.WriteLine("C:/SourceSode/R-300/Device/Target/Project R-300 BootK10_RS485_C7_V01_00");
        Console.WriteLine("");
        Console.WriteLine("Beispiel für die Eingabe im iar-Projekt unter 'pass-Post-Build Command Line':");
        Console.WriteLine("$PROJ_DIR$/IncludeBootLoaderBin $PROJ_DIR$ R-300 BootK10_RS485_C7_V1_00");

        Console.ReadKey();
      }

      // For example, projectPath "C:/P" and application "R-300" give the input
      // C:/P/release/exe/R-300.bin and the output C:/P/release/exe/R-300_Boot.bin.
      string input_boot = projectPath + "/" + bootloaderFile + ".bin";
      string input_prog = projectPath + "/release/exe/" + applicationFile + ".bin";
      string out_file = projectPath + "/release/exe/" + applicationFile + "_Boot.bin";

      FileStream fsInput_Boot = null;
      FileStream fsInput_Prog = null;
      FileStream fsOutput = null;

      try {
        // Open the bootloader, application and output files
        fsInput_Boot = File.Open(input_boot, FileMode.Open, FileAccess.Read);
        fsInput_Prog = File.Open(input_prog, FileMode.Open, FileAccess.Read);
        fsOutput = File.Open(out_file, FileMode.Create, FileAccess.Write);

        // Each buffer is sized to its whole file, and blind is zero-filled by allocation.
        Byte[] data_Boot = new Byte[fsInput_Boot.Length];
        Byte[] data_Prog = new Byte[fsInput_Prog.Length];
        Byte[] blind = new Byte[0x4000];

        fsInput_Boot.Read(data_Boot, 0, (int)fsInput_Boot.Length);
        fsInput_Prog.Read(data_Prog, 0, (int)fsInput_Prog.Length);

        fsOutput.Write(data_Boot, 0, (int)fsInput_Boot.Length);
        // A 0x1800-byte bootloader gets 0x2800 zero bytes here. A bootloader larger than 0x4000
        // bytes makes the count negative, so Write throws and the catch reports it.
        fsOutput.Write(blind, 0, 0x4000 - (int)fsInput_Boot.Length);
        fsOutput.Write(data_Prog, 0, (int)fsInput_Prog.Length);
      } catch (System.Exception e) {
        // A null input stream means the failure happened while opening an input file.
        if (fsInput_Boot == null || fsInput_Prog == null) {
          Console.WriteLine("The file could not be read:");
        }
        Console.WriteLine(e.Message);
        Console.ReadKey();
      } finally {
        // Only the streams that were actually opened are closed, whether or not an exception
        // occurred.
        if (fsInput_Boot != null) fsInput_Boot.Close();
        if (fsInput_Prog != null) fsInput_Prog.Close();
        if (fsOutput != null) fsOutput.Close();
      }
    }
  }
}
