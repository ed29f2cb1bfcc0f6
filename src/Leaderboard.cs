/*
 * Supplies a fixed leaderboard ID string through a static read-only property.
 */
using UnityEngine;
public class Leaderboard
{
    public static string DefaultTopID { get { return "YOUR_LEADERBOARD_ID"; } }
}
