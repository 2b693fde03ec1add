/// <summary>
/// SI prefix letters, each mapped to the power of ten it stands for.
/// </summary>
public enum SiPrefixesPowerExponent
{
    k = 3,
    M = 6,
    G = 9,
    T = 12,
    P = 15,
    E = 18,
    Z = 21,
    Y = 24,
    R = 27,
    Q = 30,
}
