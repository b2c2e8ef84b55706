// The one builder of every puzzle scene game<N>_1 (filled in with the puzzle work).
using UnityEngine;

public static class Puzzle {
    public static void Build(int game) { }
}
