// Runs each test body in a load context of its own: the game's static state (Instance
// singletons, Grip.list, AI.members, static events) and the engine start fresh, as in a new
// process, while the save folder named by PERSISTENT_DATA_PATH can be kept across runs.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

public static class Sandbox
{
    sealed class Context : AssemblyLoadContext
    {
        public Context() : base(isCollectible: true) { }
        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
        }
    }

    /// <summary>A new save folder for the runs that follow.</summary>
    public static string NewSave()
    {
        var dir = Directory.CreateTempSubdirectory("save").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        return dir;
    }

    /// <summary>Runs a lambda that captures nothing, in a fresh copy of the game.</summary>
    public static void Run(Action body)
    {
        var context = new Context();
        try
        {
            var type = context.LoadFromAssemblyPath(typeof(Sandbox).Assembly.Location).GetType(body.Method.DeclaringType.FullName);
            var method = type.GetMethod(body.Method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var target = method.IsStatic ? null : type.GetField("<>9", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            method.Invoke(target, null);
        }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        finally { context.Unload(); }
    }
}
