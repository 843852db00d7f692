// Stand-in for PKHeX.Core's GameVersion: the games that the app names, with the games' own numbers.
namespace PKHeX.Core
{
    public enum GameVersion
    {
        Any = 0, S = 1, R = 2, E = 3, FR = 4, LG = 5, HG = 7, SS = 8, D = 10, P = 11, Pt = 12, CXD = 15,
        W = 20, B = 21, W2 = 22, B2 = 23, X = 24, Y = 25, AS = 26, OR = 27, SN = 30, MN = 31, US = 32, UM = 33,
        RD = 35, GN = 36, BU = 37, YW = 38, GD = 39, SV = 40, C = 41, GP = 42, GE = 43, SW = 44, SH = 45,
    }
}
