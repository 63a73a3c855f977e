// Stand-in for the ILOG designer helper EditorServiceContext (no served package provides it): edits
// one property of a component with the property's UI type editor, as the property grid does, and
// serves the editor the dialog it opens.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ILOG.Views.Web.Private
{
    /// <summary>
    /// The context and editor service under which a designer action edits a property.
    /// </summary>
    public sealed class EditorServiceContext : ITypeDescriptorContext, IWindowsFormsEditorService
    {
        private readonly ComponentDesigner _designer;
        private readonly object _instance;
        private readonly PropertyDescriptor _property;
        private Form _dropDown;

        private EditorServiceContext(ComponentDesigner designer, object instance, PropertyDescriptor property)
        {
            _designer = designer;
            _instance = instance;
            _property = property;
        }

        /// <summary>
        /// Edits the property <paramref name="propName"/> of <paramref name="objectToChange"/> with
        /// its UI type editor and returns the value the editor gave; a new value is set on a writable
        /// property (a collection is edited in place).
        /// </summary>
        public static object EditValue(ComponentDesigner designer, object objectToChange, string propName)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(objectToChange)[propName];
            if (property == null)
                throw new ArgumentException("No property '" + propName + "' on " + objectToChange.GetType().FullName + ".", "propName");
            UITypeEditor editor = property.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            if (editor == null)
                throw new InvalidOperationException("The property '" + propName + "' has no editor.");
            EditorServiceContext context = new EditorServiceContext(designer, objectToChange, property);
            object value = property.GetValue(objectToChange);
            object newValue = editor.EditValue(context, context, value);
            if (!property.IsReadOnly && !Equals(newValue, value))
                property.SetValue(objectToChange, newValue);
            return newValue;
        }

        private IComponent Component
        {
            get { return (_designer != null && _designer.Component != null) ? _designer.Component : _instance as IComponent; }
        }

        public IContainer Container
        {
            get { return (Component != null && Component.Site != null) ? Component.Site.Container : null; }
        }

        public object Instance
        {
            get { return _instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return _property; }
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITypeDescriptorContext) || serviceType == typeof(IWindowsFormsEditorService))
                return this;
            return (Component != null && Component.Site != null) ? Component.Site.GetService(serviceType) : null;
        }

        public bool OnComponentChanging()
        {
            IComponentChangeService changes = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changes != null)
                changes.OnComponentChanging(_instance, _property);
            return true;
        }

        public void OnComponentChanged()
        {
            IComponentChangeService changes = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changes != null)
                changes.OnComponentChanged(_instance, _property, null, null);
        }

        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog();
        }

        public void DropDownControl(Control control)
        {
            using (_dropDown = new Form())
            {
                _dropDown.FormBorderStyle = FormBorderStyle.None;
                _dropDown.ShowInTaskbar = false;
                _dropDown.StartPosition = FormStartPosition.Manual;
                _dropDown.Location = Cursor.Position;
                _dropDown.ClientSize = control.Size;
                control.Dock = DockStyle.Fill;
                _dropDown.Controls.Add(control);
                _dropDown.Deactivate += delegate { CloseDropDown(); };
                _dropDown.ShowDialog();
                _dropDown.Controls.Remove(control);
            }
            _dropDown = null;
        }

        public void CloseDropDown()
        {
            if (_dropDown != null)
                _dropDown.Close();
        }
    }
}
