// Stand-in for Add-in Express (AddinExpress.MSO), a commercial framework that is not served here.
// It holds only the members the add-in uses, and the few entry points through which the stand-in
// Outlook (stubs/Outlook) plays the framework's part: connecting the module, building its ribbons
// and passing on clicks and Outlook events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXRibbonBeforeCreate_EventHandler(object sender, string ribbonId);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXClick_EventHandler(object sender);

    [Flags]
    public enum ADXRibbons { msrOutlookExplorer = 1, msrOutlookAppointment = 2 }
    public enum ADXRibbonXControlSize { Regular, Large }
    public enum ADXMsoButtonStyle { adxMsoButtonIconAndCaption }
    public enum ADXOfficeHostApp { ohaOutlook }

    /// <summary>The control that Office names in a ribbon callback.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public class ADXAddinModule : Component
    {
        private class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
        }

        public static ADXAddinModule CurrentInstance { get; private set; }
        public object HostApplication { get; private set; }
        public bool RegisterForAllUsers { get; set; }
        public string AddinName { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXRibbonBeforeCreate_EventHandler OnRibbonBeforeCreate;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        // The stand-in Outlook has no registry to write the add-in into.
        public static void ADXRegister(Type t)
        {
        }

        public static void ADXUnregister(Type t)
        {
        }

        /// <summary>The host loads the add-in: the module gets the host's application object.</summary>
        public void ConnectToHost(object hostApplication)
        {
            HostApplication = hostApplication;
            AddinInitialize?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The host asks for the ribbon's XML.</summary>
        public void CreateRibbon(string ribbonId)
        {
            OnRibbonBeforeCreate?.Invoke(this, ribbonId);
        }

        public void StartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The module's controls of one kind, in the order the designer created them.</summary>
        public IEnumerable<T> ControlsOf<T>()
        {
            return GetContainer().Components.OfType<T>();
        }

        /// <summary>Office's onAction callback: the ribbon button with that id raises OnClick.</summary>
        public void RibbonAction(string controlId, object context)
        {
            ADXRibbonButton button = ControlsOf<ADXRibbonButton>().First(b => b.Id == controlId);
            button.RaiseOnClick(new RibbonControl { Id = controlId, Context = context });
        }
    }

    /// <summary>What every ribbon and command bar control of the stand-in shares.</summary>
    public class ADXControl : Component
    {
        public ADXControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public List<ADXControl> Controls { get; } = new List<ADXControl>();
    }

    public class ADXRibbonControl : ADXControl
    {
        public ADXRibbonControl(IContainer container) : base(container)
        {
        }

        public string Id { get; set; }
        public string IdMso { get; set; }
        public string InsertAfterIdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public ADXRibbonXControlSize Size { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;

        internal void RaiseOnClick(IRibbonControl control)
        {
            OnClick?.Invoke(this, control, false);
        }
    }

    public class ADXOlExplorerCommandBar : ADXControl
    {
        public ADXOlExplorerCommandBar(IContainer container) : base(container)
        {
        }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        // On by default: the bar is shown in the ribbon of an Outlook that has no command bars.
        public bool UseForRibbon { get; set; } = true;
    }

    public class ADXCommandBarButton : ADXControl
    {
        public ADXCommandBarButton(IContainer container) : base(container)
        {
        }

        public string ControlTag { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public event ADXClick_EventHandler Click;

        /// <summary>The Office command bar button was clicked.</summary>
        public void PerformClick()
        {
            Click?.Invoke(this);
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXOlInspector_EventHandler NewInspector;

        /// <summary>Outlook's Inspectors.NewInspector event.</summary>
        public void RaiseNewInspector(object inspector, string folderName)
        {
            NewInspector?.Invoke(this, inspector, folderName);
        }
    }
}
