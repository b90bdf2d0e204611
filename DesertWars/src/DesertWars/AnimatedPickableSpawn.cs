/*
 * Plays a spawn animation and holds back the caller's spawn action until an animation event calls
 * OnAnimEventSpawn, so the object appears at that frame of the clip.
 */
using System;
using UnityEngine;

namespace DesertWars
{
  public class AnimatedPickableSpawn : MonoBehaviour
  {
    [SerializeField]
    private Transform _slot;

    [SerializeField]
    private Animation _animation;

    private Action _onReadyToSpawn = () => { };
    public Transform Slot => _slot;

    public void OnAnimEventSpawn()
    {
      _onReadyToSpawn();
    }

    public void SpawnObject(Action onReadyToSpawn)
    {
      _onReadyToSpawn = onReadyToSpawn;
      _animation.Play();
    }

    [ContextMenu("Test anim")]
    void Test()
    {
      _animation.Stop();
      _animation.Rewind();
      _animation.Play();
    }

    private void OnDestroy()
    {
      // After destruction the action is gone, so a late animation event would throw.
      _onReadyToSpawn = null;
    }
  }
}
