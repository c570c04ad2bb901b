/*
 * Kinds of data manager version; None, being 0, is the default.
 */
namespace ABPMDataConverter
{
    internal enum AbpmDMVersionTypes
    {
        None,
        Ver1,
        Ver2
    }
}
