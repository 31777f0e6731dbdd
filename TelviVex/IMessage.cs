/*
 * Contract for showing message text as a long or short alert.
 */
namespace TelviVex
{
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
