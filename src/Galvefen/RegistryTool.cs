/*
 * Reads, writes and deletes named registry values under the key path "app_name\sub_name" beneath a
 * given hive, and the overloads without a hive argument use HKEY_CURRENT_USER. The int and bool
 * loads turn their default into text and pass it through the string load, which returns the stored
 * value as text or else that default; the result is then converted back with ConvertTool. The
 * byte-array load skips the text step and keeps only binary data. Each call opens and closes its
 * own subkey, so calls share no state and can run in any order.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace Galvefen
{
    public class RegistryTool
    {
        /// <summary>
        /// retrieve the default bool type parameter, if the value of register is empty, return default parameter
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="sub_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static bool LoadConfig(string app_name, string sub_name, string item, bool default_value)
        {
            // All four overloads without a hive argument forward to their RegistryKey counterparts
            // with Registry.CurrentUser.
            return LoadConfig(Registry.CurrentUser, app_name, sub_name, item, default_value);
        }
        /// <summary>
        /// retrieve the default string type parameter, if the value of register is empty, return default parameter
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static string LoadConfig(string app_name, string sub_name, string item, string default_value)
        {
            return LoadConfig(Registry.CurrentUser, app_name, sub_name, item, default_value);
        }
        /// <summary>
        /// 取得指指定的int型配置参数，如果不存在，则返回设定的默认值
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static int LoadConfig(string app_name, string sub_name, string item, int default_value)
        {
            return LoadConfig(Registry.CurrentUser, app_name, sub_name, item, default_value);
        }
        /// <summary>
        /// 取得指指定的byte[]型配置参数，如果不存在，则返回设定的默认值
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static byte[] LoadConfig(string app_name, string sub_name, string item, byte[] default_value)
        {
            return LoadConfig(Registry.CurrentUser, app_name, sub_name, item, default_value);
        }
        /// <summary>
        /// retrieve the default int type parameter, if the value of register is empty, return default parameter
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static int LoadConfig(RegistryKey key1, string app_name, string sub_name, string item, int default_value)
        {
            // The default is made text so a missing value and a stored value take the same path;
            // with default 5 and no stored value, "5" is what reaches ConvertTool.ToInt32.
            string return_string = LoadConfig(key1, app_name, sub_name, item, default_value.ToString());
            return ConvertTool.ToInt32(return_string);
        }
        /// <summary>
        /// 取得指指定的bool型配置参数，如果不存在，则返回设定的默认值
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static bool LoadConfig(RegistryKey key1, string app_name, string sub_name, string item, bool default_value)
        {
            // bool.ToString gives "True" or "False", which is the text converted back when nothing
            // is stored.
            string return_string = LoadConfig(key1, app_name, sub_name, item, default_value.ToString());
            return ConvertTool.ToBoolean(return_string);

        }
        /// <summary>
        /// retrieve the default string type parameter, if the value of register is empty, return default parameter
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static string LoadConfig(RegistryKey key1, string app_name, string sub_name, string item, string default_value)
        {
            RegistryKey register_2;
            object value;
            // Starting from the default covers both a missing subkey and a missing value under an
            // existing subkey.
            string return_value = default_value;

            string sub = string.Format(@"{0}\{1}", app_name, sub_name);
            // OpenSubKey opens read-only and returns null when the path does not exist, which
            // leaves the default in place.
            register_2 = key1.OpenSubKey(sub);
            if (register_2 != null)
            {
                value = register_2.GetValue(item);
                if (value != null)
                {
                    // Any stored kind becomes text here, so a DWORD of 597 reads back as "597".
                    return_value = value.ToString();
                }
                register_2.Close();
            }
            return return_value;
        }
        /// <summary>
        /// retrieve the default string type parameter, if the value of register is empty, return default parameter
        /// </summary>
        /// <param name="app_name"></param>
        /// <param name="item"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public static byte[] LoadConfig(RegistryKey key1, string app_name, string sub_name, string item, byte[] default_value)
        {
            RegistryKey register_2;
            object value = null;

            string sub = string.Format(@"{0}\{1}", app_name, sub_name);
            register_2 = key1.OpenSubKey(sub);
            if (register_2 != null)
            {
                value = register_2.GetValue(item);
                // The subkey can be closed before the type check because the value has already
                // been read out.
                register_2.Close();
            }
            if (value == null)
                return default_value;
            // Only REG_BINARY data comes back as byte[]; a string or DWORD under the same name
            // yields the default.
            if (value.GetType() == typeof(byte[]))
                return (byte[])value;
            return default_value;
        }
        /// <summary>
        /// A null value returns before any key is created; CreateSubKey opens the path for writing
        /// and creates any missing levels.
        /// </summary>
        public static void SaveConfig(RegistryKey key1, string app_name, string sub_name, string item, object set_value)
        {
            RegistryKey register_2;
            if (set_value == null)
                return;
            string sub = string.Format(@"{0}\{1}", app_name, sub_name);
            register_2 = key1.CreateSubKey(sub);
            if (register_2 != null)
            {
                // SetValue picks the registry kind from the object's type, so an int is stored as
                // a DWORD and a string as a string value, replacing whatever was there.
                register_2.SetValue(item, set_value);
                // Flush commits the change to the hive before the handle is closed.
                register_2.Flush();
                register_2.Close();
            }

        }
        public static void SaveConfig(string app_name, string sub_name, string item, object set_value)
        {
            SaveConfig(Registry.CurrentUser, app_name, sub_name, item, set_value);
        }
        /// <summary>
        /// Opens the subkey writable, which DeleteValue needs, and does nothing when either the
        /// subkey or the value is absent; checking first avoids the exception DeleteValue(name)
        /// throws for a missing value.
        /// </summary>
        public static void DeleteSubKeyValue(RegistryKey key1, string app_name, string sub_name, string item)
        {
            RegistryKey register_2;
            string sub = string.Format(@"{0}\{1}", app_name, sub_name);
            register_2 = key1.OpenSubKey(sub, true);
            if (register_2 != null)
            {
                object value = register_2.GetValue(item);
                if (value != null)
                {
                    register_2.DeleteValue(item);
                }
                register_2.Close();
            }

        }
    }
}
