namespace ACME.Base {
    /// <summary>
    /// The box's serial number as the data objects carry it.
    /// </summary>
    public class SerialNo {
    }
}
