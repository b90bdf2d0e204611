/*
 * DoAnimations restarts a coroutine that sets the named float on the image's material each frame.
 * It lerps from _from to _to over _duration seconds, then sets _to exactly at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Animates a float of the Image's material from one value to another.</summary>
public class ShaderValueInterpolator : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private string _property = "_Value";
    [SerializeField] private float _from;
    [SerializeField] private float _to = 1f;
    [SerializeField] private float _duration = 1f;

    private Coroutine _animation;

    public void DoAnimations()
    {
        // Any running animation is stopped first, so only one coroutine writes the value and the
        // new run starts again from _from.
        if (_animation != null)
        {
            StopCoroutine(_animation);
        }
        _animation = StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        // A duration of zero or less skips the loop and sets _to at once.
        for (float t = 0; t < _duration; t += Time.deltaTime)
        {
            _image.material.SetFloat(_property, Mathf.Lerp(_from, _to, t / _duration));
            yield return null;
        }
        _image.material.SetFloat(_property, _to);
        _animation = null;
    }
}
