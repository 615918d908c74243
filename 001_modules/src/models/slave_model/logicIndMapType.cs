/*
 * Defines byte-sized mapping types, with nc as the zero default.
 */
namespace models.slave_model
{
    public enum logicIndMapType : byte
    {
        nc = 0,
        common = 1,
        heat = 2,
        pole = 3,
        vol = 4,
    }
}
