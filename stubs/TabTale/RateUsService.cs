// Stand-in for the publisher SDK's rate-us service (TabTale.IRateUsService): the popup shows unless NeverShow is set.
namespace TabTale
{
    public interface IRateUsService
    {
    }

    public class RateUsService : IRateUsService
    {
        /// <summary>False by default, so the rate-us popup shows; the popup may set it after "rate" or "never".</summary>
        public bool NeverShow { get; set; }
    }
}
