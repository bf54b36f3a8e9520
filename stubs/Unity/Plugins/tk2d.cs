// Stand-in for 2D Toolkit (Unikron Software): sprites remember their collection, sprite name/id, color and scale;
// text meshes keep their text; animators record the clip last played. Sprite collections are blank (no textures).
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public Texture[] textures = new Texture[0];
}

public class tk2dSpriteAnimation : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour
{
	[field: SerializeField] public string spriteName { get; set; } = "";
	[field: SerializeField] public int spriteId { get; set; }
	[field: SerializeField] public Color color { get; set; } = Color.white;
	[field: SerializeField] public Vector3 scale { get; set; } = Vector3.one;
	public tk2dSpriteCollectionData Collection { get; set; }
	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }

	/// <summary>
	/// Always returns true here. 2D Toolkit returns false when the name is not in the collection.
	/// </summary>
	public bool SetSprite(string spriteName) { this.spriteName = spriteName; return true; }
	/// <summary>
	/// The name becomes the id's digits. 2D Toolkit takes the name from the collection's definition
	/// for that id.
	/// </summary>
	public bool SetSprite(int newSpriteId) { spriteId = newSpriteId; spriteName = newSpriteId.ToString(); return true; }
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) { Collection = newCollection; return SetSprite(spriteName); }
	public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) { Collection = newCollection; return SetSprite(newSpriteId); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dAnimatedSprite : tk2dSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[field: SerializeField] public Vector2 dimensions { get; set; }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[field: SerializeField] public Vector2 dimensions { get; set; }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[field: SerializeField] public Rect ClipRect { get; set; }
}

public class tk2dTextMesh : MonoBehaviour
{
	[field: SerializeField] public string text { get; set; } = "";
	[field: SerializeField] public Color color { get; set; } = Color.white;
	/// <summary>
	/// Does nothing here. In 2D Toolkit, Commit rebuilds the mesh from the text and color set
	/// before it.
	/// </summary>
	public void Commit() { }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library { get; set; }
	public string CurrentClipName { get; private set; }
	public void Play(string name) { CurrentClipName = name; }
}
