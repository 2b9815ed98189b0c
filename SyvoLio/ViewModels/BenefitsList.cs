namespace SyvoLio.ViewModels
{
    /// <summary>
    /// Sample class for the demonstrating for the benefits list.
    /// </summary>
    public class BenefitsList
    {
        public string Name { get; set;}
        /// <summary>
        /// Stored as text rather than a number, so the value is shown as given.
        /// </summary>
        public string Amount { get; set; }
    }

}
