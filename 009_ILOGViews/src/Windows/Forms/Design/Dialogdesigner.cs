/*
 * Hides a fixed list of Form and Control properties from the property grid for components that use
 * this designer. The properties that are not listed stay browsable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;


namespace ILOG.Views.Windows.Forms.Design
{
  class DialogDesigner : ComponentDesigner
  {
    public DialogDesigner()
    { }

    /// <summary>
    /// Entries are matched exactly against property names. A name the component doesn't expose is
    /// simply absent from the dictionary.
    /// </summary>
    static readonly string[] toRemove = new string[] {
    "UseWaitCursor",
      "AccessibleDescription",
      "AccessibleName",
      "AccessibleRole",
      "BackColor",
      "BackgroundImage",
      "BackgroundImageLayout",
      "RightToLeftLayout",

      "CanRemove",
      "AutoValidate",
      "ContextMenuStrip",
      "Padding",

      "AutoSize",
      "AutoSizeMode", 
      
      "MainMenuStrip",
      "Cursor",
      "Font",
      "ForeColor",
      "FormBorderStyle",
      "RightToLeft",
      "AllowDrop",
      "ContextMenu",
      "Enabled",
      "ImeMode",
      "TabStop",
      "Visible",
      "CausesValidation",

      "Anchor",
      "AutoScale",
      
      "AutoScroll",
      "AutoScrollMargin",
      "AutoScrollMinSize",
      "Dock",
      "DockPadding",
      "Location",
      "MaximumSize",
      "MinimumSize",
      "Size",
      "WindowState",

      "AcceptButton",
      "CancelButton",
      "KeyPreview",
      "ControlBox",
      "HelpButton",
      "Icon",
      "IsMdiContainer",
      "MaximizeBox",
      "Menu",
      "MinimizeBox",
      "Opacity",
      "ShowInTaskbar",
      "SizeGripStyle",
      "TopMost",
      "TransparencyKey"
    };

    protected override void PostFilterProperties(IDictionary props)
    {
       foreach (string p in toRemove)
       {
         // IDictionary.Remove leaves the dictionary unchanged when the key is missing, so
         // unmatched names are harmless.
         props.Remove(p);
       }

       // The base post-filter runs only after the listed properties have been removed.
       base.PostFilterProperties(props);
    }
  }
}
