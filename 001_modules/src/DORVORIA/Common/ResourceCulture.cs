/*
 * Sets the thread's formatting culture, falling back to en-US when no name is given, and looks up
 * strings in the DORVORIA.Resources.Resource table.
 */
namespace DORVORIA.Common
{
    using System.Reflection;
    using System.Resources;

    class ResourceCulture
    {
        public static void SetCurrentCulture(string name)
        {
            if (string.IsNullOrEmpty(name))
                name = "en-US";

            // Only CurrentCulture changes, which governs number and date formatting;
            // CurrentUICulture is left as it is.
            System.Threading.Thread.CurrentThread.CurrentCulture
                = new System.Globalization.CultureInfo(name);
        }

        public static string GetString(string id)
        {
            string result = "";
            try
            {
                System.Resources.ResourceManager resourceMan = new System.Resources.ResourceManager("DORVORIA.Resources.Resource", System.Reflection.Assembly.GetExecutingAssembly());
                System.Globalization.CultureInfo resourceCulture = new System.Globalization.CultureInfo("en-US");

                // The lookup always uses en-US, whatever culture was set above; if anything here
                // throws, the id itself is returned.
                result = resourceMan.GetString(id, resourceCulture);
            }
            catch
            {
                result = id;
            }

            return result;
        }


    }
}
