/*
 * Draws sprite images over a UI Text wherever the text contains a tag matching TagRegex: a fully
 * transparent color tag around a quad tag that names a sprite and can carry size and offset
 * values. ModifyMesh runs on each mesh rebuild. It copies the vertex stream, rebuilds the tag list
 * with each quad's center and size, and sets dirtyFlag. Update then returns the previous images to
 * a per-sprite pool and places a pooled or new Image for each tag. Init, run from Start only in
 * play mode, must happen before either does any work.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Gravity;

/// <summary>
/// Parse emoji tag in Text, replace string tag with emoji image.
/// The following string is an emoji tag and will be replaced with a the "cat" emoji image. 
/// <color="#00000000"><quad name=cat size=48 offsetx=0 offsety=0 /></color>
/// </summary>
[RequireComponent(typeof(Text))]
public class EmojiEffect : BaseMeshEffect {

	// Class member

	public class TagItem
	{
		/// <summary>
		/// Position of the quad tag in the raw text, used to find its six vertices in the stream.
		/// </summary>
		public int charIndex;
		/// <summary>
		/// Center of the quad in the text's local space, the midpoint of its first and third
		/// corners.
		/// </summary>
		public Vector3 position;
		public Vector2 size;
		/// <summary>
		/// Parsed offsetx and offsety; Update adds pivotOffset and scales the sum by the font size
		/// ratio.
		/// </summary>
		public Vector3 offset;
		public string spriteName;
		/// <summary>
		/// May be null when the sprite name is not in spriteTable.
		/// </summary>
		public Image image;
	}

	// Inspector field

	/// <summary>
	/// The sprite table. For convenience purpose. The sprite can be define directly in code, instead of using name to search.
	/// </summary>
	public SpriteTable spriteTable;

	/// <summary>
	/// The pivot offset.
	/// </summary>
	public Vector2 pivotOffset;

	/// <summary>
	/// If set to <c>true</c> use font color as image tint.
	/// </summary>
	public bool useFontColor = false;

	/// <summary>
	/// The enable debug flag.
	/// </summary>
	public bool enableDebug = false;

	// Private member

	bool initFlag = false;
	/// <summary>
	/// Set by ModifyMesh and cleared by Update, so images are moved on the frame after a mesh
	/// change, not during the rebuild.
	/// </summary>
	bool dirtyFlag = false;
	/// <summary>
	/// Font size captured at Init; scale is current size over this, e.g. 36 over 24 gives 1.5.
	/// </summary>
	int refFontSize;
	float scale;
	Text target;

	List<TagItem> tagList;
	List<UIVertex> vboList;
	/// <summary>
	/// Images of replaced tags, kept visible until Update returns them to the pool.
	/// </summary>
	List<Image> pendingList;
	/// <summary>
	/// Inactive images keyed by sprite, so a reused image already shows the right sprite.
	/// </summary>
	Dictionary<Sprite, Queue<Image>> imagePool;

	/// <summary>
	/// The name allows word characters and hyphens; the numeric groups accept only digits, signs
	/// and dots.
	/// </summary>
	static Regex TagRegex = 
		new Regex (@"<color=""#00000000""><quad name=(?<name>[\w-]+)(\ssize=(?<size>[+-\.\d]+))?(\soffsetx=(?<offsetx>[+-\.\d]+))?(\soffsety=(?<offsety>[+-\.\d]+))?\s/></color>", RegexOptions.Compiled);	
	
	/// <summary>
	/// Adding this to the match index skips the color tag, so charIndex points at the '&lt;' that
	/// opens the quad tag, whose vertices are read as the quad's.
	/// </summary>
	static readonly int TagOffset = "<color=\"#00000000\">".Length;

	// Constant
	
	const int IndexNumberPerChar = 6;

	// Unity method

	protected override void Start ()
	{
		// In edit mode nothing is initialized, so ModifyMesh and Update do nothing.
		if (!Application.isPlaying) {
			return;
		}
		Init ();
	}
	
	protected override void OnDestroy()
	{
		if (!initFlag) {
			return;
		}
		UnInit ();
	}
	
	void Update()
	{
		if (!Application.isPlaying || !initFlag) {
			return;
		}
		if (!dirtyFlag) {
			return;
		}
		if (enableDebug) {
			Debug.Log ("Update");
		}
		// Cache pending list
		foreach (var image in pendingList) {
			// Old images go back to their pools first, so CreateImage below can reuse them for the
			// same sprite.
			ReleaseImage (image);
		}
		pendingList.Clear ();
		// Update image list
		foreach (var tag in tagList) {
			tag.image = CreateImage (tag.spriteName);
			if (tag.image == null) {
				continue;
			}
			// Example: offset (4,-2), pivotOffset (0,0) and scale 1.5 give (6,-3), added to the
			// quad center.
			Vector3 offset = (tag.offset + (Vector3)pivotOffset) * scale;
			tag.image.rectTransform.anchoredPosition = tag.position + offset;
			// The size comes from the measured vertices, which already follow the font size, so it
			// is not scaled again.
			tag.image.rectTransform.sizeDelta = tag.size;
			if (useFontColor) {
				tag.image.color = target.color;
			} else {
				// Without font color the sprite keeps its own colors but fades with the text's
				// alpha.
				Color inColor = Color.white;
				inColor.a = target.color.a;
				tag.image.color = inColor;
			}
		}
		dirtyFlag = false;
	}

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!Application.isPlaying || !initFlag) {
			return;
		}
		if (enableDebug) {
			Debug.Log ("ModifyMesh");
		}
		vboList.Clear ();
		// The stream is a triangle list with six vertices per character, which UpdateTagList
		// indexes by charIndex.
		vh.GetUIVertexStream (vboList);
		UpdateTagList (target.text, vboList.Count);
		scale = (float)target.fontSize / (float)refFontSize;
		dirtyFlag = true;
	}

	// Private method

	void Init()
	{
		if (enableDebug) {
			Debug.Log ("Init");
		}
		initFlag = true;
		target = graphic as Text;
		if (target == null) {
			// The error is only logged; execution continues.
			Debug.LogError ("Target graphic is not Text");
		}
		refFontSize = target.fontSize;
		scale = 1f;
		tagList = new List<TagItem> ();
		vboList = new List<UIVertex> ();
		pendingList = new List<Image> ();
		imagePool = new Dictionary<Sprite, Queue<Image>> ();
	}
	
	void UnInit()
	{
		if (enableDebug) {
			Debug.Log ("UnInit");
		}
		initFlag = false;
		foreach (var tag in tagList) {
			// ReleaseImage skips null images, so tags whose sprite was missing are fine here.
			ReleaseImage (tag.image);
		}
		foreach (var image in pendingList) {
			ReleaseImage (image);
		}
		tagList.Clear ();
		pendingList.Clear ();
		// Every pooled image is destroyed, including the ones just released above.
		foreach (var pair in imagePool) {
			foreach (var image in pair.Value) {
				Destroy (image.gameObject);
			}
		}
		imagePool.Clear ();
	}

	void UpdateTagList(string text, int maxCount)
	{
		// Cache old images
		foreach (var tag in tagList) {
			// Old images are not pooled yet, so the text keeps showing them until Update swaps in
			// the new ones.
			pendingList.Add (tag.image);
		}
		tagList.Clear ();
		// Reload tags
		var matches = TagRegex.Matches(text);
		foreach (Match match in matches) {
			int charIndex = match.Index + TagOffset;
			// A tag is skipped when its first vertex lies past the stream, e.g. charIndex 10 needs
			// 60 to be below maxCount.
			if ((charIndex * IndexNumberPerChar) >= maxCount) {
				continue;
			}
			var nameGroup = match.Groups["name"];
			string spriteName = nameGroup.Value;
			float offsetX = 0f;
			float offsetY = 0f;
			var offsetXGroup = match.Groups["offsetx"];
			if (offsetXGroup.Success) {
				// Invariant culture makes "1.5" parse the same under any locale.
				offsetX = float.Parse(offsetXGroup.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			var offsetYGroup = match.Groups["offsety"];
			if (offsetYGroup.Success) {
				offsetY = float.Parse(offsetYGroup.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			TagItem item = new TagItem();
			item.charIndex = charIndex;
			item.spriteName = spriteName;
			item.offset = new Vector3(offsetX, offsetY);
			tagList.Add(item);
		}
		foreach (var tag in tagList) {
			int index = tag.charIndex * IndexNumberPerChar;
			// Each quad's corners appear in the stream as 0,1,2,2,3,0, so entry 1 gives the width,
			// entry 4 (corner 3) the height, and entry 2 the opposite corner for the center.
			float w = Vector3.Distance(vboList[index].position, vboList[index + 1].position);
			float h = Vector3.Distance(vboList[index].position, vboList[index + 4].position);
			tag.size = new Vector2(w, h);
			tag.position = (vboList[index].position + vboList[index + 2].position) / 2f;
		}
	}

	Image CreateImage(string spriteName)
	{
		Sprite sprite = spriteTable.GetSprite(spriteName);
		if (sprite == null) {
			Debug.LogError("Invalid sprite name " + spriteName, gameObject);
			return null;
		}
		Queue<Image> spritePool;
		// Pools are created here per sprite, which lets ReleaseImage index imagePool by
		// image.sprite for any image made by this method.
		if (!imagePool.TryGetValue (sprite, out spritePool)) {
			spritePool = new Queue<Image>();
			imagePool.Add(sprite, spritePool);
		}

		if (spritePool.Count > 0) {
			Image pooledImage = spritePool.Dequeue();
			pooledImage.gameObject.SetActive(true);
			return pooledImage;
		} 

		Image image = CreateDefaultImage();
		image.sprite = sprite;
		image.name = string.Format("Emoji_{0}", sprite.name);
		return image;
	}

	Image CreateDefaultImage()
	{
		GameObject imageGameObject = DefaultControls.CreateImage (default(DefaultControls.Resources));
		imageGameObject.layer = gameObject.layer;
		// Parented under the text without keeping world position, so anchoredPosition is relative
		// to the text.
		imageGameObject.transform.SetParent (transform, false);
		Image result = imageGameObject.GetComponent<Image> ();
		result.preserveAspect = true;
		// Emoji images don't take raycasts, so they never block input on or behind the text.
		result.raycastTarget = false;
		return result;
	}

	void ReleaseImage(Image image)
	{
		if (image == null) {
			return;
		}
		// The pool key is the image's current sprite, the same one CreateImage used to create it.
		imagePool [image.sprite].Enqueue (image);
		image.gameObject.SetActive (false);
	}

}
