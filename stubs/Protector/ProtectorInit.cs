// Stand-in for the protector's start-up call, written from the project's callers (the
// Properties classes, Loader/DelegateProxyResolver, HomePage_LS). The original protector set
// itself up here; this stand-in has nothing to set up, so the call does nothing.
namespace setA8getukT5ZB6x2r
{
    public static class wIa7KqPkhS54MSak9P
    {
        public static void AWjikDvzfIIPw()
        {
        }
    }
}
