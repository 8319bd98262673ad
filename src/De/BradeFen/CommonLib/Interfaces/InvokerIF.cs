/*
 * A parameterless callback through which an implementer gets notified.
 */
namespace De.BradeFen.CommonLib.Interfaces
{
    public interface InvokerIF
    {
        void Notify();
    }
}
