/*
 * Plain holder of a key, name, display text and selection flag.
 */
namespace ACME.ViewModel
{
    public class KeyNamePair
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string DisplayText { get; set; }

        public bool IsSelected { get; set; }

    }
}
