// Stand-in for the phone: its root tools library and native helper, working on the stand-in device.
// Without root (no file "rooted" in the device folder) the registry, file and shell calls throw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneStandIn;

namespace WP7RootToolsSDK
{
    public enum RegistryHyve { LocalMachine }

    public static class Environment
    {
        public static bool HasRootAccess()
        {
            return File.Exists(Device.Local("rooted"));
        }

        internal static string Rooted(string path)
        {
            if (!HasRootAccess())
                throw new UnauthorizedAccessException("No root access for " + path);
            return Device.Local(path);
        }

        /// <summary>Starts nothing: prints what it was asked to start.</summary>
        public static void ShellExecute(string path)
        {
            if (!File.Exists(Rooted(path)))
                throw new FileNotFoundException("Not on the device: " + path);
            Device.Out.WriteLine("Shell starts " + path);
        }
    }

    /// <summary>The registry is the device's registry.txt, a line a value: Hyve\Key\Name=hex.</summary>
    public static class Registry
    {
        public static uint GetDWordValue(RegistryHyve hyve, string key, string name)
        {
            string id = hyve + "\\" + key + "\\" + name + "=";
            string line = File.ReadLines(Environment.Rooted("registry.txt")).FirstOrDefault(l => l.StartsWith(id))
                ?? throw new KeyNotFoundException("No registry value " + id.TrimEnd('='));
            return Convert.ToUInt32(line.Substring(id.Length), 16);
        }
    }

    public static class FileSystem
    {
        public static bool FileExists(string path)
        {
            return File.Exists(Environment.Rooted(path));
        }

        public static void DeleteFile(string path)
        {
            File.Delete(Environment.Rooted(path));
        }

        public static void RenameFile(string path, string newPath)
        {
            File.Move(Environment.Rooted(path), Environment.Rooted(newPath));
        }

        public static void CopyFile(string path, string newPath)
        {
            File.Copy(Environment.Rooted(path), Environment.Rooted(newPath), true);
        }
    }
}

namespace CSharp___DllImport
{
    public enum EWX { EWX_REBOOT = 2 }

    public static class Phone
    {
        public static class OS
        {
            /// <summary>Prints that the phone reboots; the console phone then ends the app.</summary>
            public static void Shutdown(EWX flags)
            {
                Device.Out.WriteLine("The phone reboots.");
                Device.Rebooted = true;
            }
        }
    }
}
