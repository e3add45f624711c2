namespace rmsdata
{
    /// <summary>
    /// The dealer's risk data, kept in the given folder.
    /// </summary>
    public class Dealerdata
    {
        public readonly string Folder;

        public Dealerdata(string folder)
        {
            Folder = folder;
        }
    }
}
