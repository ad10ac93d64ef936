// Stands in for the host's runtime namespace: the entry attributes, the extension interface, the progress meter.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The plug-in's start and stop, called by the host on load and unload.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        NoPerspective = 8,
        NoMultiple = 16,
        NoTileMode = 32,
        NoPaperSpace = 64,
        Session = 0x200000,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal)
        {
        }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    /// <summary>The host's progress meter on the status bar: counts steps up to a limit.</summary>
    public partial class ProgressMeter : IDisposable
    {
        public int Limit { get; private set; }
        public int Position { get; private set; }
        public string Message { get; private set; }
        public bool IsRunning { get; private set; }

        public void SetLimit(int max)
        {
            Limit = max;
        }

        public void Start(string message)
        {
            Message = message;
            Position = 0;
            IsRunning = true;
        }

        public void MeterProgress()
        {
            if (IsRunning && Position < Limit)
            {
                Position++;
            }
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
