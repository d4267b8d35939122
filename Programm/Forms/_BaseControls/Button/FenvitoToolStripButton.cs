/*
 * A ToolStripButton that implements IBindableComponent, so data bindings can be attached to it as
 * to a control. The bindings collection and the binding context are both created on first access,
 * and the context can be replaced through the setter.
 */
using System.Windows.Forms;

namespace Forms._BaseControls.Button;

public class FenvitoToolStripButton : ToolStripButton, IBindableComponent
{
    #region Felder

    private ControlBindingsCollection dataBindings;

    private BindingContext bindingContext;

    #endregion

    #region Eigenschaften

    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public ControlBindingsCollection DataBindings
    {
        get
        {
            dataBindings ??= new ControlBindingsCollection(this);
            return dataBindings;
        }
    }

    [System.ComponentModel.Browsable(false)]
    public BindingContext BindingContext
    {
        get
        {
            bindingContext ??= new BindingContext();

            return bindingContext;
        }
        set => bindingContext = value;
    }
    #endregion
}
