/*
 * Base OK/Cancel dialog holding a NewItem flag. The flag is virtual, so subclasses can react when
 * it is set.
 */
using System.Windows.Forms;

abstract class SetItemForm: OKCancelForm
{
    protected bool newItem;

    protected SetItemForm(string name): this(name, null) {}

    protected SetItemForm(string name, string[] checkNames):
        base(name, checkNames) {}

    public virtual bool NewItem
    {
        get { return newItem; }
        set { newItem = value; }
    }
}
