// The one builder of every free-play scene game<N> (filled in with the free-play work).
using UnityEngine;

public static class FreePlay {
    public static void Build(int game) { }
}
