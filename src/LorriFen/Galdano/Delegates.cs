/*
 * Parameterless callback type, named for signalling that initialization has finished.
 */
namespace LorriFen.Galdano
{
    public delegate void FinishedInitialized();
}
