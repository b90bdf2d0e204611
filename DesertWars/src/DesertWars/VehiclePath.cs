namespace DesertWars
{
    using System.Collections.Generic;
    using Pathfinding;
    using UnityEngine;

    /// <summary>
    /// Keeps a path from the car to <see cref="target"/>, asked of the Seeker on this object every
    /// RepathPeriod seconds, and tells the bot's input which waypoint to head for next.
    /// </summary>
    public class VehiclePath : MonoBehaviour
    {
        private const float RepathPeriod = 0.5f;
        // A waypoint closer than this is passed, and the next one becomes the goal.
        private const float WaypointReachedDistance = 3f;

        public Transform target;

        private Seeker _seeker;
        private List<Vector3> _waypoints = new List<Vector3>();
        private int _nextWaypoint;
        private float _repathTimer;

        public bool HasWaypoint => enabled && _nextWaypoint < _waypoints.Count;

        public Vector3 NextWaypoint => _waypoints[_nextWaypoint];

        // Where the path ends: the target as it was when the path was asked for.
        public Vector3 Destination => _waypoints[_waypoints.Count - 1];

        private void Awake()
        {
            _seeker = GetComponent<Seeker>();
        }

        private void OnDisable()
        {
            _waypoints.Clear();
            _nextWaypoint = 0;
        }

        private void Update()
        {
            _repathTimer -= Time.deltaTime;
            if (_repathTimer <= 0f && target != null && _seeker != null)
            {
                _repathTimer = RepathPeriod;
                _seeker.StartPath(transform.position, target.position, OnPathComplete);
            }

            while (_nextWaypoint < _waypoints.Count - 1 &&
                   FlatDistance(transform.position, _waypoints[_nextWaypoint]) < WaypointReachedDistance)
            {
                _nextWaypoint++;
            }
        }

        private void OnPathComplete(Path path)
        {
            if (path.error || path.vectorPath.Count == 0)
            {
                return;
            }
            _waypoints.Clear();
            _waypoints.AddRange(path.vectorPath);
            // The first point is where the car stood when it asked.
            _nextWaypoint = _waypoints.Count > 1 ? 1 : 0;
        }

        private static float FlatDistance(Vector3 a, Vector3 b)
        {
            a.y = 0f;
            b.y = 0f;
            return Vector3.Distance(a, b);
        }
    }
}
