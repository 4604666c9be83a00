/*
 * Treats an ordered list of waypoint transforms as a polyline and finds where a point projects
 * onto it. Start takes the waypoint positions once and builds segments, each holding its
 * endpoints, unit direction and length; later moves of the transforms are therefore not seen.
 * GetWayPointData tests every segment with CalcDistancePointToSegment and keeps the closest one.
 * GetShadowPathWayPosDir turns that result into a direction, a point on the path, and whether that
 * point lies at the start, at the end or in between.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class BasePathWayPoints : MonoBehaviour
    {
        public Transform[] wayPoints;

        protected SegmentData[] segments;
        private Vector3 minPoint = Vector3.zero;
        private Vector3 minDir = Vector3.zero;
        private Vector3 nearPoint = Vector3.zero;
        private float minSegPos;
        private int minSegIndex;

        protected virtual void Start()
        {
            // With fewer than two waypoints, segments is left unset.
            if (wayPoints.Length > 1)
            {
                segments = new SegmentData[wayPoints.Length - 1];
                for (int i = 0; i < wayPoints.Length - 1; i++)
                {
                    segments[i].seg0 = wayPoints[i].position;
                    segments[i].seg1 = wayPoints[i + 1].position;
                    Vector3 diff = segments[i].seg1 - segments[i].seg0;
                    segments[i].dir = diff.normalized;
                    segments[i].dist = diff.magnitude;
                }
            }

        }
        /// <summary>
        /// Projects point onto the segment's line. segPos is the distance along dir from seg0,
        /// clamped to [0, dist], and nearestPoint is the matching point. Example: seg0 (0,0,0),
        /// seg1 (10,0,0) and point (12,3,0) give segPos 12, clamped to 10, nearest point (10,0,0)
        /// and distance 3.
        /// </summary>
        protected float CalcDistancePointToSegment(SegmentData seg, Vector3 point, ref Vector3 nearestPoint, ref float segPos)
        {
            Vector3 diff = point - seg.seg0;
            segPos = Vector3.Dot(diff, seg.dir);
            if (segPos < 0)
            {
                segPos = 0;
                nearestPoint = seg.seg0;
            }
            else if (segPos > seg.dist)
            {
                segPos = seg.dist;
                nearestPoint = seg.seg1;
            }
            else
            {
                nearestPoint = seg.seg0 + seg.dir * segPos;
            }
            return (point - nearestPoint).magnitude;
        }
        public void GetWayPointData(Vector3 point, ref WayPointData wayPtData)
        {
            float minDist = System.Single.MaxValue;
            float segPos = 0;
            
            for (int i = 0; i < segments.Length; i++)
            {
                
                float dist = CalcDistancePointToSegment(segments[i], point, ref nearPoint, ref segPos);
                // Strict less-than keeps the earlier segment on a tie, such as a point nearest to
                // a shared corner.
                if (dist < minDist)
                {
                    minDist = dist;
                    minPoint = nearPoint;
                    minDir = segments[i].dir;

                    wayPtData.segPos = segPos;
                    wayPtData.segIndex = i;
                }
            }
            wayPtData.wayPoint = minPoint;
            wayPtData.wayDir =  segments[wayPtData.segIndex].dir;
        }
        public PathwayPosition GetShadowPathWayPosDir(Vector3 point, ref Vector3 dir, ref Vector3 wayPt)
        {
            WayPointData wayPtData = new WayPointData();
            GetWayPointData(point, ref wayPtData);
            dir = wayPtData.wayDir;
            wayPt = wayPtData.wayPoint;
            // A point within 0.01 units of the first segment's start counts as StartPoint, and one
            // within 0.01 of the last segment's end counts as EndPoint. With a single segment, the
            // start is tested first.
            if (wayPtData.segIndex == 0 && wayPtData.segPos < 0.01f)
            {
                return PathwayPosition.StartPoint;
            }
            else if (wayPtData.segIndex == segments.Length - 1 && wayPtData.segPos > segments[wayPtData.segIndex].dist - 0.01f)
            {
                return PathwayPosition.EndPoint;
            }
            return PathwayPosition.OnTheWay;
        }
        /// <summary>
        /// Precomputed per segment: dir is the unit vector from seg0 to seg1, and dist is their
        /// separation.
        /// </summary>
        public struct SegmentData
        {
            public Vector3 seg0;
            public Vector3 seg1;
            public Vector3 dir;
            public float dist;
        }
    }
}
