/*
 * A small working replacement for DOTween's material tweens, not DOTween itself. Each tween moves
 * a material property from its current value to the target, frame by frame, on a coroutine of one
 * hidden runner object, and ends exactly on the target.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class MaterialTweens
    {
        private static MonoBehaviour runner;

        public static void DOColor(this Material target, Color endValue, string property, float duration)
        {
            Color from = target.GetColor(property);
            Play(duration, t => target.SetColor(property, new Color(
                Lerp(from.r, endValue.r, t), Lerp(from.g, endValue.g, t), Lerp(from.b, endValue.b, t), Lerp(from.a, endValue.a, t))));
        }

        public static void DOFloat(this Material target, float endValue, string property, float duration)
        {
            float from = target.GetFloat(property);
            Play(duration, t => target.SetFloat(property, Lerp(from, endValue, t)));
        }

        public static void DOVector(this Material target, Vector4 endValue, string property, float duration)
        {
            Vector4 from = target.GetVector(property);
            Play(duration, t => target.SetVector(property, new Vector4(
                Lerp(from.x, endValue.x, t), Lerp(from.y, endValue.y, t), Lerp(from.z, endValue.z, t), Lerp(from.w, endValue.w, t))));
        }

        private static float Lerp(float from, float to, float t)
        {
            return t < 1 ? from + (to - from) * t : to;
        }

        private static void Play(float duration, Action<float> apply)
        {
            runner = runner ?? new GameObject("DOTween").AddComponent<MonoBehaviour>();
            runner.StartCoroutine(Run(duration, apply));
        }

        private static IEnumerator Run(float duration, Action<float> apply)
        {
            for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
            {
                apply(elapsed / duration);
                yield return null;
            }
            apply(1);
        }
    }
}
