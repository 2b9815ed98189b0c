namespace SyvoLio.Utility.CustomControl
{
    /// <summary>
    /// Placeholder picker drawn without its own border (it sits in a frame).
    /// </summary>
    public class CustomBorderLessPicker : CustomPicker
    {
    }
}
