/*
 * Swaps in a car's body model from Resources and fades it by setting the alpha of every renderer
 * under the model. ApplyCarState loads the model for the state's car id and reapplies the current
 * Alpha, so a new body keeps the old one's fade level. Only one fade coroutine runs at a time, and
 * renderers are switched off once their alpha reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// Shows a car's body model, loaded by the CarDef's ModelName, under this object; fades the
    /// body out on death and in on respawn.
    /// </summary>
    public class BodyChanger : MonoBehaviour
    {
        private const float FadeTime = 0.5f;

        public Transform _weaponRight;

        private GameObject _model;
        private Coroutine _fade;

        public float Alpha { get; private set; } = 1f;

        public void LoadCarModel(CarDef carDef)
        {
            if (_model != null)
            {
                Destroy(_model);
            }
            var prefab = Resources.Load<GameObject>(carDef.ModelName);
            // A missing prefab leaves no model, so BodyRenderers returns an empty list and
            // GetBoundingBox falls back to the unit box.
            _model = prefab != null ? Instantiate(prefab, transform, false) : null;
        }

        public void ApplyCarState(CarState carState)
        {
            var definitions = ContainerHolder.Container.Resolve<Definitions>();
            LoadCarModel(definitions.CarDefDict[carState.CarId]);
            // A freshly loaded model starts with its prefab's colours; this puts it at the current
            // fade level.
            SetAlpha(Alpha);
        }

        public void FadeIn()
        {
            StartFade(1f, FadeTime);
        }

        public void FadeOut()
        {
            FadeOut(FadeTime);
        }

        public void FadeOut(float time)
        {
            StartFade(0f, time);
        }

        /// <summary>The world bounds of the body's renderers; a unit box at the car when it has none.</summary>
        public Bounds GetBoundingBox()
        {
            var renderers = BodyRenderers();
            if (renderers.Count == 0)
            {
                return new Bounds(transform.position, Vector3.one);
            }
            var bounds = renderers[0].bounds;
            for (var i = 1; i < renderers.Count; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return bounds;
        }

        private void StartFade(float alpha, float time)
        {
            // The running fade is stopped first, so two coroutines never write the alpha at once.
            if (_fade != null)
            {
                StopCoroutine(_fade);
                _fade = null;
            }
            // Coroutines cannot run on an inactive object, so a zero time or an inactive object
            // sets the target alpha at once.
            if (time <= 0f || !gameObject.activeInHierarchy)
            {
                SetAlpha(alpha);
                return;
            }
            _fade = StartCoroutine(Fade(alpha, time));
        }

        private IEnumerator Fade(float alpha, float time)
        {
            // Starts from the current Alpha, so a cut-off fade goes on from where it stopped:
            // fading out from 0.6 over 0.5 s gives Lerp(0.6, 0, 0.5) = 0.3 at t = 0.25.
            var from = Alpha;
            for (var t = 0f; t < time; t += Time.deltaTime)
            {
                SetAlpha(Mathf.Lerp(from, alpha, t / time));
                yield return null;
            }
            SetAlpha(alpha);
            _fade = null;
        }

        private void SetAlpha(float alpha)
        {
            Alpha = alpha;
            foreach (var renderer in BodyRenderers())
            {
                var color = renderer.material.color;
                color.a = alpha;
                renderer.material.color = color;
                renderer.enabled = alpha > 0f;
            }
        }

        private List<Renderer> BodyRenderers()
        {
            var renderers = new List<Renderer>();
            if (_model != null)
            {
                renderers.AddRange(_model.GetComponentsInChildren<Renderer>(true));
            }
            return renderers;
        }
    }
}
