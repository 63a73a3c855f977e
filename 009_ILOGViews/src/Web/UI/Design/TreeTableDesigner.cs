/*
 * Provides design-time support for a TreeTable on a Web Forms design surface. TreeTableDesigner
 * swaps the component's Columns property descriptor for one declared on the designer itself, so
 * the property grid reads, resets and checks serialization through the designer, which forwards
 * each call to the TreeTable. Persisted inner markup holds only the Columns collection. The
 * smart-tag panel is a single TreeTableActionList, built on first request, offering a columns
 * editor and an auto-format dialog; the dialog's chosen row of values is applied property by
 * property in one designer transaction, and the design-time HTML is redrawn afterwards.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.Web.UI;
using PrineNex.Common.Windows.Forms;
using ILOG.Views.Internal;
using ILOG.Views.Windows.Forms.Design;
using ILOG.Views.Windows.Forms.Design.Resources;
using ILOG.Views.Web.Private;

namespace ILOG.Views.Web.UI.Design
{
  /// <exclude />
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class TreeTableDesigner 
    : ControlDesigner
  {
    public TreeTableDesigner()
    {
      // solution for get Browser-specific live help for CompositeControls
      // it's unclear why it isn't the same for the different controltypes because it should work
      // for other controltypes too
      SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);
    }

    public TableColumnCollection Columns
    {
      get
      {
        return ((TreeTable) Component).Columns;
      }
    }

    public void ResetColumns()
    {
      ((TreeTable) Component).ResetColumns();
      // Refreshes the rendered preview so it shows the columns after the reset.
      UpdateDesignTimeHtml();
    }

    public bool ShouldSerializeColumns()
    {
      return ((TreeTable) Component).ShouldSerializeColumns();
    }

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      TreeTable compositeObject = component as TreeTable;
      // Ends any initialization still pending on the inner control once the designer has attached.
      if (compositeObject.InnerControl.IsInitializing())
      {
        compositeObject.InnerControl.EndInit();
      }
    }

    public override string GetPersistenceContent()
    {
      TreeTable compositeObject = Component as TreeTable;
      StringWriter writer = new StringWriter();
      HtmlTextWriter output = new HtmlTextWriter(writer);
      // Only the Columns collection is written, so it is the only inner content persisted in the
      // page markup.
      PropertyDescriptorUtil.WriteCollection(output, compositeObject, "Columns");
      return writer.ToString();
    }

    protected override void PreFilterProperties(System.Collections.IDictionary properties)
    {
      base.PreFilterProperties(properties);
      PropertyDescriptor prop = (PropertyDescriptor) properties["Columns"];
      if (prop != null)
      {
        System.ComponentModel.AttributeCollection attrs = prop.Attributes;
        Attribute[] attributes = new Attribute[attrs.Count];
        attrs.CopyTo(attributes, 0);

        // The new descriptor is declared on the designer type but keeps the original attributes.
        // ResetColumns and ShouldSerializeColumns are therefore found on this designer by naming
        // convention.
        prop = TypeDescriptor.CreateProperty(GetType(), "Columns", typeof(TableColumnCollection), attributes);
        properties["Columns"] = prop;
      }
    }


    DesignerActionListCollection actionLists;

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        // Created once and cached for the lifetime of the designer.
        if(actionLists == null)
        {
          actionLists = new DesignerActionListCollection();
          actionLists.Add(new TreeTableActionList((TreeTable) Component, this));
        }

        return actionLists;
      }
    }
  }


  class TreeTableActionList
    : DesignerActionList
  {
    private TreeTable chart;
    private ControlDesigner designer;

    public TreeTableActionList(TreeTable ctrl, ControlDesigner designer)
      : base(ctrl)
    {
      chart = ctrl;
      this.designer = designer;
    }

    protected PropertyDescriptor GetPropertyByName(String propName)
    {
      PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)[propName];
      if (prop == null)
      {
        throw new ArgumentException("Matching TreeTable property not found!", propName);
      }

      return prop;
    }

    public override DesignerActionItemCollection GetSortedActionItems()
    {
      DesignerActionItemCollection items = new DesignerActionItemCollection();
      // The final true also shows each item as a designer verb.
      items.Add(new DesignerActionMethodItem(this, "EditColumns", "Edit Columns...", "Appearance", true));
      items.Add(new DesignerActionMethodItem(this, "AutoFormat", "Auto Format...", "All", true));
      return items;
    }

    public void EditColumns()
    {
      EditorServiceContext.EditValue(designer, chart, "Columns");
    }


    void AutoFormat()
    {
      object obj = this.Component;
      TreeTable Table = (TreeTable)(obj);

      TreeTableAutoFormatDialog dialog = new TreeTableAutoFormatDialog(Table.InnerControl, typeof(TreeTable));
      // The designer host is used to create a Transaction context, so all the changes in table + columns will be
      // in a single transaction
      DataRow data;
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        data = dialog.SelectedData;
        if (data != null)
        {
          // With no designer host, the values are applied without a transaction.
          IDesignerHost host = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
          DesignerTransaction dt = null;
          PropertyDescriptorCollection attributes =
            TypeDescriptor.GetProperties(typeof(TreeTable));
          try
          {
            if (host != null)
            {
              dt = host.CreateTransaction("Auto Format");
            }

            // Each column of the selected row's table names a TreeTable property. A column with no
            // matching property is ignored.
            foreach (DataColumn column in data.Table.Columns)
            {
              object value = data[column];
              PropertyDescriptor attrDef = attributes[column.ColumnName];
              if (attrDef != null)
              {
                // A DBNull or empty value restores the property's default rather than setting it.
                if ((value == DBNull.Value) || (value.ToString().Length == 0))
                {
                  attrDef.ResetValue(Table);
                }
                else
                {
                  try
                  {
                    TypeConverter attrConv = attrDef.Converter;
                    // Parses the text with the property's own converter; a value that fails to
                    // convert is skipped and the remaining columns are still applied.
                    object val = attrConv.ConvertFromString(value.ToString());
                    attrDef.SetValue(Table, val);
                  }
                  catch(Exception)
                  {
                  }
                }
              }
            }
          }
          finally
          {
            if (dt != null)
            {
              // Commits in the finally block, so the properties already set are kept even when the
              // loop throws.
              dt.Commit();
            }
          }
        }
      }
      // the UpdateDesignTimeHtml must be done always, because the CommitTransaxction eventually
      // could recreate all the controls.
      this.designer.UpdateDesignTimeHtml();

    }
  }

} // ILOG.Views.Web.UI.Design
