using UnityEngine;

public static class RandomManager {

    /// <summary>
    /// 0 to n - 1, to index an array of length n.
    /// </summary>
    public static int RRandom(int n)
    {
        return Random.Range(0, n);
    }

    /// <summary>
    /// 1, for the harder pool, in 1 of 2 draws.
    /// </summary>
    public static int Stage2Random()
    {
        return RRandom(2);
    }

    /// <summary>
    /// 1, for the harder pools, in 2 of 3 draws.
    /// </summary>
    public static int Stage3Random()
    {
        return RRandom(3) > 0 ? 1 : 0;
    }
}
