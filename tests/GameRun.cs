// Runs the start (example/) as its own process, as a player would: a script of input commands on
// standard input, the game's log back, and the save folder to read afterwards.
using System;
using System.Diagnostics;
using System.IO;

public sealed class GameRun
{
    public string SaveDir;
    public string Output;

    static readonly string ExampleDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Example.dll"));

    public static GameRun Play(string script, string saveDir = null, string channel = "1007")
    {
        saveDir ??= Directory.CreateTempSubdirectory("save").FullName;
        var info = new ProcessStartInfo("dotnet", "exec \"" + ExampleDll + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["PERSISTENT_DATA_PATH"] = saveDir;
        info.Environment["SDK_CHANNEL"] = channel;
        using var p = Process.Start(info);
        var err = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(script.Replace(";", "\n") + "\n");
        p.StandardInput.Close();
        if (!p.WaitForExit(300_000)) { p.Kill(); throw new TimeoutException(script); }
        return new GameRun { SaveDir = saveDir, Output = output.Result + err.Result };
    }

    public SaveContainer Save => SaveContainer.Load(Path.Combine(SaveDir, "Save.s"));

    /// <summary>The lines that the last `screen` command printed.</summary>
    public string LastScreen => Output.Substring(Output.LastIndexOf("> screen", StringComparison.Ordinal));
}
