using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace ZENVAREL.Persistence
{
    /// <summary>
    /// Component to allow a form to restore its state between times it opens.
    /// </summary>
    [Designer(typeof(RestoreFormLocationDesigner))]
    [ProvideProperty("Name", typeof(Form))]
    public class RestoreFormLocation : Component, IExtenderProvider
    {
        private Form m_ParentForm;
        private System.ComponentModel.IContainer components;

        public RestoreFormLocation()
        {
            m_ParentForm = null;
            // Use the same location the user profile sets up
            Name = "Main";
            InitializeComponent();
        }

        public RestoreFormLocation(System.ComponentModel.IContainer container) : this()
        {
            container.Add(this);
            InitializeComponent();
        }

        public string Name { get; set; }

        public string GetName(Form frm)
        {
            return Name;
        }

        public void SetName(Form frm, string strNewName)
        {
            Name = strNewName;
        }

        [DefaultValue(typeof(FormWindowState), "Normal")]
        public FormWindowState DefaultFormState { get; set; } = FormWindowState.Normal;

        public bool CanExtend(object oTestObject)
        {
            return oTestObject is Form;
        }

        [Browsable(false)]
        public Control Parent
        {
            get { return m_ParentForm; }
            // Only a Form is accepted, and once one is set, null is rejected. Handlers move from
            // the old form to the new one. At design time none are attached, so the designer never
            // touches the registry.
            set
            {
                if (m_ParentForm != value)
                {
                    Form frm = value as Form;
                    if (frm == null)
                        throw new ArgumentException(@"Must be a form", @"value");

                    if (!DesignMode && m_ParentForm != null)
                    {
                        m_ParentForm.Load -= ParentForm_Load;
                        m_ParentForm.FormClosed -= ParentForm_Closed;
                    }

                    m_ParentForm = frm;

                    if (!DesignMode)
                    {
                        m_ParentForm.Load += ParentForm_Load;
                        m_ParentForm.FormClosed += ParentForm_Closed;
                    }
                }
            }
        }

        // Save the location information
        private void ParentForm_Closed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (m_ParentForm != null)
                {
                    using (var RegKey = Storage.UserAppDataRegistry(false).CreateSubKey(@"FormPositions\" + Name))
                    {
                        // Written as DWORD so that ParentForm_Load can unbox each value straight
                        // to int. A maximized or minimized form saves its normal bounds.
                        var Bounds = m_ParentForm.WindowState == FormWindowState.Normal ? m_ParentForm.Bounds : m_ParentForm.RestoreBounds;
                        RegKey.SetValue("left", Bounds.Left, Microsoft.Win32.RegistryValueKind.DWord);
                        RegKey.SetValue("top", Bounds.Top, Microsoft.Win32.RegistryValueKind.DWord);
                        RegKey.SetValue("width", Bounds.Width, Microsoft.Win32.RegistryValueKind.DWord);
                        RegKey.SetValue("height", Bounds.Height, Microsoft.Win32.RegistryValueKind.DWord);
                        RegKey.SetValue("state", m_ParentForm.WindowState, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        // Load the location information 
        private void ParentForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (m_ParentForm != null)
                {
                    using (var RegKey = Storage.UserAppDataRegistry(false).OpenSubKey(@"FormPositions\" + Name))
                    {
                        // We found a location!
                        if (RegKey != null)
                        {
                            // Each missing value falls back to the form's current value.
                            int nLeft = (int)RegKey.GetValue(@"left", m_ParentForm.Left);
                            int nTop = (int)RegKey.GetValue(@"top", m_ParentForm.Top);
                            int nWidth = (int)RegKey.GetValue(@"width", m_ParentForm.Width);
                            int nHeight = (int)RegKey.GetValue(@"height", m_ParentForm.Height);
                            FormWindowState State = (FormWindowState)RegKey.GetValue(@"state", m_ParentForm.WindowState);
                            // A form closed while minimized reopens as Normal, so it does not
                            // start hidden on the taskbar.
                            if (State == FormWindowState.Minimized)
                                State = FormWindowState.Normal;

                            // Find if the upper left corner (just the caption) is within something
                            var CaptionRectangle = new System.Drawing.Rectangle(nLeft, nTop, nWidth, Math.Min(nHeight, SystemInformation.CaptionHeight));
                            var Display = Screen.FromRectangle(CaptionRectangle);
                            if (Display != null)
                            {
                                // if the caption intersects (only from within!) the work area update the
                                // form's location.  Angular or vertical intersections are ignored since
                                // those imply that the work area has changed but then the form is likely to be off the screen
                                // and the set doesn't work anyway.
                                if (Display.WorkingArea.IntersectsWith(CaptionRectangle))
                                {
                                    // Bounds are applied together and the state is applied last,
                                    // so a maximized form keeps the saved normal bounds to restore
                                    // to.
                                    m_ParentForm.SuspendLayout();
                                    m_ParentForm.Left = nLeft;
                                    m_ParentForm.Top = nTop;
                                    m_ParentForm.Width = nWidth;
                                    m_ParentForm.Height = nHeight;
                                    m_ParentForm.WindowState = State;
                                    m_ParentForm.ResumeLayout();
                                }
                            }
                        }
                        else
                        {
                            // Reached only when nothing was ever saved under this Name.
                            m_ParentForm.WindowState = DefaultFormState;
                        }

                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion


    }
    /// <summary>
    /// Designer associated with RestoreFormLocation 
    /// </summary>
    internal class RestoreFormLocationDesigner : ComponentDesigner
    {
        /// <summary>
        /// Updates the newly created component to have a reference
        /// to the container form.
        /// </summary>
        /// <param name="defaultValues"></param>
        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            // Takes the first component in the designer container as the form being designed, and
            // names the component after it.
            Control ctrl = base.Component.Site.Container.Components[0] as Control;
            RestoreFormLocation rfl = base.Component as RestoreFormLocation;
            if (ctrl != null && rfl != null)
            {
                rfl.Parent = ctrl;
                rfl.Name = ctrl.Name;
            }
            base.InitializeNewComponent(defaultValues);
        }
    }
}
