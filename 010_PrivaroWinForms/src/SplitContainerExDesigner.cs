namespace Privaro.WinForms
{
    /// <summary>
    /// Design-time support of SplitContainerEx: a plain control designer.
    /// </summary>
    public class SplitContainerExDesigner : System.Windows.Forms.Design.ControlDesigner
    {
    }
}
