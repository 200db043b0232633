/*
 * Lists the five kinds of ad placement the app tells apart.
 */
using UnityEngine;

namespace App
{
    public enum AdType
    {
        Diamonds,
        Rewind,
        SizeUpMission,
        PerfectTargetMission,
        GameScoreCountMission
    }
}
