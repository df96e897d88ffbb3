using System;

/// <summary>
/// JSON shape returned to the page for a GET_RATING query.
/// </summary>
[Serializable]
public class Ratings
{
    public float avg;
    public int[] ratings;
}
