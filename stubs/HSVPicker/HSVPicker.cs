// Stand-in for the HSVPicker asset: src only names the namespace in usings, so it holds no public type.
namespace HSVPicker
{
    internal static class HSVPickerNamespace
    {
    }
}
