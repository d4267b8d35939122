// Plain stand-in for the COM library "Windows Script Host Object Model" (IWshRuntimeLibrary), which
// exists only on Windows. It carries the members WindowsTools.CreateDesktopShortcut calls; saving a
// shortcut throws PlatformNotSupportedException, which the caller wraps in its own error message.
using System;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            public WshShortcut(string fullName) { FullName = fullName; }
            public string FullName { get; }
            public string TargetPath { get; set; }
            public void Save()
            {
                throw new PlatformNotSupportedException("Windows Script Host (.lnk-Verknüpfungen) gibt es auf diesem System nicht: " + FullName);
            }
        }
    }
}
