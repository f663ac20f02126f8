// Stand-in for ArcGIS's component categories (ArcGIS is a host program and is not on these
// machines). Each class is a category with a GUID of the stand-in's own; Register and
// Unregister add and take out the category's key under a class's HKEY_CLASSES_ROOT key, as the
// host reads it to list the class.
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ESRI.ArcGIS.ADF.CATIDs
{
    public abstract class ComponentCategory<T>
    {
        private const string Root = "HKEY_CLASSES_ROOT\\";

        /// <summary>regKey is a class's key, such as HKEY_CLASSES_ROOT\CLSID\{guid}.</summary>
        public static void Register(string regKey)
        {
            Registry.ClassesRoot.CreateSubKey(CategoryKey(regKey)).Close();
        }

        public static void Unregister(string regKey)
        {
            Registry.ClassesRoot.DeleteSubKey(CategoryKey(regKey), false);
        }

        private static string CategoryKey(string regKey)
        {
            string classKey = regKey.StartsWith(Root) ? regKey.Substring(Root.Length) : regKey;
            return classKey + "\\Implemented Categories\\{" + typeof(T).GUID + "}";
        }
    }

    [Guid("c7203a58-db8a-4f62-89e4-7f92d50f2336")] public sealed class GMxCommands : ComponentCategory<GMxCommands> { }
    [Guid("a167f6fc-8c75-4c42-bcde-0d9ce8793c85")] public sealed class GMxCommandBars : ComponentCategory<GMxCommandBars> { }
    [Guid("c8c517da-806c-42a5-a533-5d1dda2ae866")] public sealed class GMxExtensions : ComponentCategory<GMxExtensions> { }
    [Guid("43585889-7355-4b84-b2a2-775ee844bb3c")] public sealed class MxCommands : ComponentCategory<MxCommands> { }
    [Guid("1835a7cf-415a-4b90-abf1-477dc9f81e74")] public sealed class MxCommandBars : ComponentCategory<MxCommandBars> { }
    [Guid("7d6fc175-3dbe-4367-b06f-047aa2762f34")] public sealed class MxExtension : ComponentCategory<MxExtension> { }
    [Guid("d7fccd71-1ccf-492d-9b02-4b295a0af2a2")] public sealed class SxCommands : ComponentCategory<SxCommands> { }
    [Guid("4eef5903-28ae-4560-86bd-3701e137f9fa")] public sealed class SxCommandBars : ComponentCategory<SxCommandBars> { }
    [Guid("f65fffc2-867a-41ea-94a0-c607f785f265")] public sealed class SxExtensions : ComponentCategory<SxExtensions> { }
    [Guid("c853af9c-2a8d-438d-a297-ebb822604a7e")] public sealed class ControlsCommands : ComponentCategory<ControlsCommands> { }
    [Guid("661d9a6e-e031-4915-83fa-399f40e67255")] public sealed class ControlsToolbars : ComponentCategory<ControlsToolbars> { }
}
