// Stand-in for ArcGIS's application framework (ArcGIS is a host program and is not on these
// machines): the application and document interfaces, command bars, UIDs, extensions, and the
// base classes of commands and toolbars, with only the members that the plug-in and its host
// call.
using System.Collections.Generic;
using System.Drawing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.esriSystem
{
    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface IExtension
    {
        string Name { get; }
        void Startup(ref object initializationData);
        void Shutdown();
    }
}

namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
        bool Enabled { get; }
        bool Checked { get; }
        void OnCreate(object hook);
        void OnClick();
    }

    public interface IItemDef
    {
        /// <summary>The ProgId of the item's class.</summary>
        string ID { get; set; }
    }

    public class ItemDefClass : IItemDef
    {
        public string ID { get; set; }
    }

    public interface IToolBarDef
    {
        string Caption { get; }
        string Name { get; }
        int ItemCount { get; }
        void GetItemInfo(int pos, IItemDef itemDef);
    }
}

namespace ESRI.ArcGIS.Framework
{
    public interface ICommandItem
    {
    }

    public interface ICommandBars
    {
        /// <summary>The item of that UID; unless noCreate, one is made when there is none.</summary>
        ICommandItem Find(object identifier, bool noRecurse, bool noCreate);
    }

    public class CommandBarsClass : ICommandBars
    {
        private class CommandItem : ICommandItem
        {
        }

        private readonly Dictionary<string, ICommandItem> m_items = new Dictionary<string, ICommandItem>();

        public ICommandItem Find(object identifier, bool noRecurse, bool noCreate)
        {
            string key = ((UID)identifier).Value.ToString().ToUpperInvariant();
            if (!m_items.TryGetValue(key, out ICommandItem item) && !noCreate)
                m_items[key] = item = new CommandItem();
            return item;
        }
    }

    public interface IDocument
    {
        ICommandBars CommandBars { get; }
    }

    public interface IApplication
    {
        IDocument Document { get; }
    }
}

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCommand : ICommand
    {
        protected string m_category;
        protected string m_caption;
        protected string m_message;
        protected string m_toolTip;
        protected string m_name;
        protected Bitmap m_bitmap;
        protected bool m_enabled = true;
        protected bool m_checked;

        public virtual bool Enabled => m_enabled;
        public virtual bool Checked => m_checked;
        public abstract void OnCreate(object hook);
        public abstract void OnClick();
    }

    public abstract class BaseToolbar : IToolBarDef
    {
        private readonly List<string> m_items = new List<string>();

        public virtual string Caption => "";
        public virtual string Name => "";
        public int ItemCount => m_items.Count;

        public void GetItemInfo(int pos, IItemDef itemDef)
        {
            itemDef.ID = m_items[pos];
        }

        protected void AddItem(string progId)
        {
            m_items.Add(progId);
        }
    }
}
