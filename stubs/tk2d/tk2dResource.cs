// Stand-in for the 2D Toolkit (tk2d) library: tk2dResource, an asset that tk2d loads by name
// (found through tk2dSystem's external resource callback). Plain: it holds nothing.
public class tk2dResource : UnityEngine.Object
{
}
