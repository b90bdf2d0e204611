/*
 * Slides an extra camera in and out by tweening the x of its viewport rect. Show pushes it on the
 * injected camera stack and slides it to x 0, then disables the main camera. Hide turns the main
 * camera back on and slides to 0.99, then removes and disables the extra camera. Only one tweener
 * lives at a time; starting a slide kills the previous one.
 */
using DG.Tweening;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
  public class SwitchCamerasWithAnim : MonoBehaviour
  {
    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private float _animationDuration = 0.5f;

    [Dependency]
    private CameraStack _stack;

    private Tweener _tweener;

    private void Start()
    {
      // Injection must happen here, before Hide and Show reach _stack.
      ContainerHolder.Container.BuildUp(this);
      Hide();
    }

    private void OnDestroy()
    {
      if (_tweener != null)
      {
        _tweener.Kill();
        _tweener = null;
      }
    }

    void Update()
    {
      // F2 and F3 only move the viewport; they leave the stack and the camera enables as they are.
      if (Input.GetKeyDown(KeyCode.F2))
      {
        TweenCamera(0);
      }

      if (Input.GetKeyDown(KeyCode.F3))
      {
        TweenCamera(1);
      }
    }

    public void Show()
    {
      _stack.Push(_camera);
      GameObject.FindWithTag("MainCamera").GetComponent<Camera>().enabled = true;
      TweenCamera(0).OnStart(() => { _camera.enabled = true; }).OnComplete(() =>
      {
        GameObject.FindWithTag("MainCamera").GetComponent<Camera>().enabled = false;
      });
    }

    public void Hide()
    {
      // The main camera shows again under the sliding camera.
      GameObject.FindWithTag("MainCamera").GetComponent<Camera>().enabled = true;
      TweenCamera(0.99f).OnComplete(() =>
      {
        _stack.RemoveCamera(_camera);
        _camera.enabled = false;
      });
    }

    private Tweener TweenCamera(float targetValue)
    {
      if (_tweener != null)
      {
        _tweener.Kill();
        _tweener = null;
      }

      _tweener = DOTween.To(() => { return _camera.rect.x; }, x => _camera.rect = new Rect(x, _camera.rect.y, _camera.rect.width
      , _camera.rect.height), targetValue, _animationDuration);
      return _tweener;
    }
  }
}
