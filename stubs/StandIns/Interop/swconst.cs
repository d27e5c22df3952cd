// Stand-in for the host's constants assembly: the one preference galtaNo reads and sets.
namespace SolidWorks.Interop.swconst
{
    public enum swUserPreferenceIntegerValue_e
    {
        swStepAP
    }
}
