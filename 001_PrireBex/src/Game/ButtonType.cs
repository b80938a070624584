/*
 * Gamepad buttons numbered 1 to 14; None is 0, the default value.
 */
namespace PrireBex.Game
{
    public enum ButtonType
    {
        None=0,
        A=1,
        B=2,
        X=3,
        Y=4,
        Start=5,
        Back=6,
        LB=7,
        RB=8,
        LS=9,
        RS=10,
        DPUP=11,
        DPDN=12,
        DPLT=13,
        DPRT=14,
    }
}
