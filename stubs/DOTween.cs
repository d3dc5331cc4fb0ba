// Replacement for DOTween (DG.Tweening), written for this project: the one tween that the game uses,
// stepped by the stand-in's player loop.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            Host.Run(MoveZ(target, target.localPosition.z, endValue, duration), target.gameObject);

        static IEnumerator MoveZ(Transform target, float from, float to, float duration)
        {
            for (float t = 0; t < duration; )
            {
                yield return null;
                t += Time.deltaTime;
                var p = target.localPosition;
                p.z = from + (to - from) * System.Math.Min(1f, t / duration);
                target.localPosition = p;
            }
        }
    }
}
