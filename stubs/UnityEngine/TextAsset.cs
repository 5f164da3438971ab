// Stand-in for Unity's engine: TextAsset, text held as an asset (see Object.cs).
namespace UnityEngine
{
    /// <summary>Text held as an asset (Resources/tabs/ tables read by TabReader).</summary>
    public class TextAsset : Object
    {
        public string text;
    }
}
