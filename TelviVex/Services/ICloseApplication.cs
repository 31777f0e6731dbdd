/*
 * Declares one parameterless void method, closeApplication, for implementers to supply.
 */
namespace TelviVex.Services
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
