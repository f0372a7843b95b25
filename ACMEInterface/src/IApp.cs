/*
 * Application contract exposing a settable shared context and a by-name resource lookup.
 */
namespace ACME.Interface
{
    public interface IApp
    {
        IContext context { get; set; }
        object FindResource(string name);
    }
}
