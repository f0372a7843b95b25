/*
 * Pairs a value with text and a dot flag; the constructor sets draw to true, while a default
 * instance leaves it false.
 */
namespace ACME.Base {
    public struct CordValue<T> {
        public T value;
        public string text;
        public bool dot;
        public bool draw;
        public CordValue(T v,string t,bool d = false) {
            value = v;
            text = t;
            dot = d;
            draw = true;
        }
    }
}
