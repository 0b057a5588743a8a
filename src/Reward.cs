/// <summary>
/// Serializable holder of a labelled integer value with an increase flag.
/// </summary>
[System.Serializable]
public class Reward
{
    public string label;
    public bool increase;
    public int value;
}
