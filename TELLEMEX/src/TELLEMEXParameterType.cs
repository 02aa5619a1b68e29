/*
 * Kinds of parameter record; GetParameter chooses its parsing branch on these values.
 */
namespace TELLEMEX
{
    public enum TELLEMEXParameterType
    {
        Channel = 0,
        FloatList = 1,
        IntList = 2
    }
}
