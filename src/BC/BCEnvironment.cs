/*
 * Environment choices for BC code; members take the default values 0 through 4.
 */
namespace ValsaTor.BC
{
    public enum BCEnvironment
    {
        ccfct,
        testnonprod,
        prod,
        preprod,
        preprodNO
    }
}
