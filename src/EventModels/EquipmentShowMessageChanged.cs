namespace MivaLia.EventModels
{
    /// <summary>
    /// A message for the equipment's own message area, published instead of a message box.
    /// </summary>
    public class EquipmentShowMessageChanged
    {
        public string Message { get; set; }
    }
}
