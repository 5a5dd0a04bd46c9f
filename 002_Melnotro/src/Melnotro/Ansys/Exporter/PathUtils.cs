/*
 * Joins loose tracks into chains that meet end to end. Every track is indexed under both of its
 * endpoints, and tracks are removed from both lists as they are used, so each track ends up in
 * exactly one path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Melnotro.Ansys.Exporter.Types;

namespace Melnotro.Ansys.Exporter
{
    internal static class PathUtils
    {
        /// <summary>
        /// Emptied lists stay in the dictionary, and the lookup functions skip them through
        /// FirstOrDefault.
        /// </summary>
        public static void RemoveTrackFromDict(Track track, Dictionary<Point, List<Track>> tracksDict)
        {
            List<Track> pointTracks;
            if (tracksDict.TryGetValue(track.P1, out pointTracks))
            {
                pointTracks.Remove(track);
            }
            if (tracksDict.TryGetValue(track.P2, out pointTracks))
            {
                pointTracks.Remove(track);
            }
        }

        /// <summary>
        /// Which track starts the next path depends on dictionary enumeration order. It returns
        /// null once every list is empty.
        /// </summary>
        public static Track GetAndRemoveStartTrack(Dictionary<Point, List<Track>> tracksDict)
        {
            Track firstTrack = null;
            foreach (List<Track> tracks in tracksDict.Values)
            {
                firstTrack = tracks.FirstOrDefault();
                if (firstTrack != null)
                {
                    RemoveTrackFromDict(firstTrack, tracksDict);
                    break;
                }
            }
            return firstTrack;
        }

        public static Track GetAndRemoveTrackAtPoint(Point point, Dictionary<Point, List<Track>> tracksDict)
        {
            List<Track> tracksInPoint;
            if (tracksDict.TryGetValue(point, out tracksInPoint))
            {
                Track track = tracksInPoint.FirstOrDefault();
                if (track != null)
                {
                    RemoveTrackFromDict(track, tracksDict);
                    return track;
                }
            }

            return null;
        }

        public static Point GetTrackOppositeEnd(Point point, Track track)
        {
            if (track.P1 == point)
                return track.P2;

            return track.P1;
        }

        /// <summary>
        /// Endpoints match by exact Point equality. When the tracks share no endpoint the result is
        /// (0,0).
        /// </summary>
        public static Point GetTracksCommonPoint(Track track1, Track track2)
        {
            if (track1.P1 == track2.P1 || track1.P1 == track2.P2)
              return track1.P1;
            if (track1.P2 == track2.P1 || track1.P2 == track2.P2)
              return track1.P2;
            return new Point(0.0, 0.0);
        }

        public static List<Track> CollectTracks(Point startPoint, Dictionary<Point, List<Track>> tracksDict, bool reverse)
        {
            List<Track> tracks = new List<Track>();
            // Each step takes the first remaining track at the current point and moves to its far
            // end. At a junction only one branch is followed, and the others become later paths.
            for (Track track = GetAndRemoveTrackAtPoint(startPoint, tracksDict); track != null; track = GetAndRemoveTrackAtPoint(startPoint, tracksDict))
            {
                tracks.Add(track);
                startPoint = GetTrackOppositeEnd(startPoint, track);
            }
            if (reverse)
                tracks.Reverse();
            return tracks;
        }

        public static List<List<Track>> GenerateTrackPaths(IEnumerable<Track> inputTracks)
        {
            // A track whose endpoints are equal is added twice to the same list. Its first removal
            // takes out one entry, and the second removal takes out the other.
            Dictionary<Point, List<Track>> tracksDict = new Dictionary<Point, List<Track>>();
            foreach (Track track in inputTracks)
            {
                List<Track> trackList;
                if (!tracksDict.TryGetValue(track.P1, out trackList))
                {
                    trackList = new List<Track>();
                    tracksDict.Add(track.P1, trackList);
                }
                trackList.Add(track);
                if (!tracksDict.TryGetValue(track.P2, out trackList))
                {
                    trackList = new List<Track>();
                    tracksDict.Add(track.P2, trackList);
                }
                trackList.Add(track);
            }
            List<List<Track>> tracksCollection = new List<List<Track>>();
            Track startTrack = GetAndRemoveStartTrack(tracksDict);
            while (startTrack != null)
            {
                List<Track> tracks = new List<Track>();
                tracksCollection.Add(tracks);
                // The walk from P1 is reversed so it ends beside the start track. For example,
                // with A (0,0)-(1,0), B (1,0)-(2,0) and C (2,0)-(3,0) and B as the start, the P1
                // walk gives [A], the P2 walk gives [C], and the path is [A,B,C].
                List<Track> toTrackList = CollectTracks(startTrack.P1, tracksDict, true);
                List<Track> fromTrackList = CollectTracks(startTrack.P2, tracksDict, false);
                tracks.AddRange(toTrackList);
                tracks.Add(startTrack);
                tracks.AddRange(fromTrackList);
                startTrack = GetAndRemoveStartTrack(tracksDict);
            }
            return tracksCollection;
        }
    }
}
