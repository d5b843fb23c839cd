/*
 * Exception type for ClipperLib that carries only a description message.
 */
namespace ClipperLib
{
    internal class ClipperException : System.Exception
    {
        public ClipperException(string description) : base(description) { }
    }
}
