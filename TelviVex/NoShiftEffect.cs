/*
 * Cross-platform effect handle, resolved at runtime to a platform implementation.
 */
namespace TelviVex
{
    public class NoShiftEffect : Xamarin.Forms.RoutingEffect
    {
        /// <summary>
        /// Must match the platform's group and export names, or resolution fails.
        /// </summary>
        public NoShiftEffect() : base("telvivex.NoShiftEffect")
        {
        }
    }   
}
