/*
 * What the tests share: the registry keys they touch start empty and are put back as they were
 * found, so are the driver files, and a shown Form1 is searched by control name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using TouchSetting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The constructor records every value and subkey under the six roots and then deletes them, so
    /// each test starts from empty keys. Dispose deletes whatever the test wrote and replays the
    /// records in order.
    /// </summary>
    class RegistryBackup : IDisposable
    {
        /// <summary>
        /// Each hive pairs with the root at the same index in Roots, so GALVEFEN is handled once
        /// under each hive.
        /// </summary>
        static readonly RegistryKey[] Hives = { Registry.LocalMachine, Registry.LocalMachine,
            Registry.LocalMachine, Registry.LocalMachine, Registry.CurrentUser, Registry.CurrentUser };
        static readonly string[] Roots = { "HARDWARE", "Drivers", "System",
            "GALVEFEN", "GALVEFEN", "GalvefenTests" };
        readonly List<Action> restore = new List<Action>();

        public RegistryBackup()
        {
            for (int i = 0; i < Roots.Length; i++)
            {
                Save(Hives[i], Roots[i]);
                // With false as the second argument, DeleteSubKeyTree does not throw when the key
                // is missing.
                Hives[i].DeleteSubKeyTree(Roots[i], false);
            }
        }

        void Save(RegistryKey hive, string path)
        {
            using (RegistryKey key = hive.OpenSubKey(path))
            {
                if (key == null)
                    return;
                // The key itself is recreated before its values and subkeys, so empty keys come
                // back too and parents exist before children.
                restore.Add(() => hive.CreateSubKey(path).Close());
                foreach (string name in key.GetValueNames())
                {
                    // The value and its kind are captured on each pass, and each lambda keeps its
                    // own name, since a C# foreach variable is new on every pass.
                    object value = key.GetValue(name);
                    RegistryValueKind kind = key.GetValueKind(name);
                    restore.Add(() => { using (RegistryKey k = hive.CreateSubKey(path)) k.SetValue(name, value, kind); });
                }
                foreach (string sub in key.GetSubKeyNames())
                    Save(hive, path + "\\" + sub);
            }
        }

        /// <summary>
        /// Deleting first removes values that the test added; replaying in recorded order then
        /// rebuilds each parent before its subkeys.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < Roots.Length; i++)
                Hives[i].DeleteSubKeyTree(Roots[i], false);
            foreach (Action action in restore)
                action();
        }
    }

    /// <summary>
    /// Makes the driver DLLs that Form1 checks for under \Windows, and removes those it made.
    /// </summary>
    class DriverFiles : IDisposable
    {
        readonly List<string> made = new List<string>();
        /// <summary>
        /// Field initializers run before the constructor body creates the folder, so this is true
        /// only when the folder did not exist yet, and only then is it removed.
        /// </summary>
        readonly bool madeFolder = !Directory.Exists("/Windows");

        public DriverFiles(params string[] names)
        {
            Directory.CreateDirectory("/Windows");
            foreach (string name in names)
            {
                string path = "/Windows/" + name;
                // Files that already exist are neither recorded nor deleted later.
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, "");
                    made.Add(path);
                }
            }
        }

        public void Dispose()
        {
            foreach (string path in made)
                File.Delete(path);
            if (madeFolder)
                Directory.Delete("/Windows");
        }
    }

    static class Forms
    {
        public static Form1 Show()
        {
            Form1 form = new Form1();
            form.Show();
            // Pumps pending messages before the caller looks at the controls.
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too and takes the first match; the lookup throws if no
            // control has the name, and the cast throws if it has another type.
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
