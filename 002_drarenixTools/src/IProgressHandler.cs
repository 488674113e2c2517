/*
 * Declares the contract long-running work uses to drive a progress display: a title, two text
 * lines, a value against a settable maximum, and cancellation through a shared token source.
 */
using System.Threading;

namespace drarenix.Tools
{
    public interface IProgressHandler
    {
        CancellationTokenSource? CancelTokens { get; set; }
        bool IsCancelled { get; }
        void SetTitle(string text);
        void UpdateText1(string text1);
        void UpdateText2(string text2);
        void Canceltask();
        void SetMaxValue(double value);
        void CloseProgress();
        void AddValue(double amt = 1);
        void SetValue(double value, bool ispercentage);
    }
}
