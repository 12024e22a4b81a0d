public abstract class CenterForm : EscapeForm
{
    protected CenterForm()
    {
        // Dialogs of this kind are centred when they open.
        centerForm = true;
    }
}
