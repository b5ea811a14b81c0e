/*
 * Internal contract driven by a tween: progress step, duration, time-scale choice, target check,
 * completion.
 */
namespace UnityEngine.UI.Tweens {

    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
        void Finished();
    }
}
