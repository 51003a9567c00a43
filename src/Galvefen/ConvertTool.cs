/*
 * Turns the text that RegistryTool reads back into the int or bool it was stored as; text that is
 * no number, or no bool, gives 0, or false.
 */
namespace Galvefen
{
    public class ConvertTool
    {
        public static int ToInt32(string value)
        {
            int result;
            int.TryParse(value, out result);
            return result;
        }

        public static bool ToBoolean(string value)
        {
            bool result;
            bool.TryParse(value, out result);
            return result;
        }
    }
}
