using UnityEngine;
using Holoville.HOTween;

// Handles fade in on Sprites and TextMeshes.
// MUST be attached to an object with a tk2dSprite or tk2dTextMesh component.

public class VFX_FadeIn : MonoBehaviour
{	
	// the duration of the fade
	public float FadeDuration = 1;							
	
	// a custom delay before the fade actually starts
	public float StartDelay;
	
	// when true, the fade effect will replay any time the component becomes enabled
	public bool ReplayOnActivate = true;
	
	// tween used to do the HOTween fade
	private Tweener myTween;
	
	// tween used to do the HOTween fade of the textmesh
	private Tweener myTextTween;
	
	// sprite component for the attached object
	private tk2dBaseSprite mySprite;
	
	// color of the sprite component for the attached object
	private Color originalSpriteColor;
	
	// textmesh component for the attached object
	private tk2dTextMesh myTextMesh;
	
	// color of the textmesh component for the attached object
	private Color originalTextMeshColor;
	
	// do init, find tk2dSprite or tk2dTextMesh component for the attached object
	void Awake()
	{
		mySprite = gameObject.GetComponent<tk2dBaseSprite>();
		myTextMesh = gameObject.GetComponent<tk2dTextMesh>();
		
		if (mySprite == null && myTextMesh == null)
		{
			Alert();											// warn the designer
		}
		else
		{
			InitSpriteVariables();								// init the fade for the sprite object
			InitTextMeshVariables();							// init the fade for the textmesh object
		}
	}
	
	// do init for the sprite object
	void InitSpriteVariables()
	{
		if (mySprite != null)
		{
			// The colour must be read before SetInvisibleSprite zeroes its alpha, or the fade
			// would target alpha 0 and stay invisible.
			originalSpriteColor = mySprite.color;				// init original color 
			SetInvisibleSprite(mySprite);						// set invisible
		}
	}
	
	// do init for the textmesh object
	void InitTextMeshVariables()
	{
		if (myTextMesh != null)
		{
			originalTextMeshColor = myTextMesh.color;			// init original color 
			SetInvisibleTextMesh(myTextMesh);					// set invisible
		}
	}
	
	// on start, begin the fade in effect, unless OnEnable already began it
	void Start()
	{
		if (!ReplayOnActivate)
		{
			DoFade();											// start the fade
		}
	}

	// on enable, if replay is on, set invisible and start the fade in effect
	void OnEnable()
	{
		// Resetting alpha on every replay makes it start from invisible rather than from the
		// last faded value.
		if (mySprite != null && ReplayOnActivate)
		{
			SetInvisibleSprite(mySprite);						// set invisible
		}
		
		if (myTextMesh != null && ReplayOnActivate)
		{
			SetInvisibleTextMesh(myTextMesh);					// set invisible
		}
		
		// Without replay, a fade that OnDisable cut short goes on from where it stopped.
		if (ReplayOnActivate || myTween != null || myTextTween != null)
		{
			DoFade();											// start the fade
		}
	}
	
	// kill the tweens before being disabled
	void OnDisable()
	{
		// Kills the tweens so they do not keep writing colour while the object is inactive.
		if (myTween != null)
		{
			myTween.Kill();										// stop the HOTween
		}
		
		if (myTextTween != null)
		{
			myTextTween.Kill();									// stop the HOTween
		}
	}
	
	// start fade in for sprite and/or textmesh attached to the object
	void DoFade()
	{
		if (mySprite != null)
		{
			FadeInSprite();										// fade in the sprite
		}
		
		if (myTextMesh != null)
		{
			FadeInTextMesh();									// fade in the textmesh
		}
	}
	
	// set the sprite invisible
	void SetInvisibleSprite(tk2dBaseSprite mySprite)
	{
		// Only alpha is cleared; the colour channels are kept so the element does not shift colour
		// as it fades.
		mySprite.color = new Color(mySprite.color.r, mySprite.color.g, mySprite.color.b, 0);
	}
	
	// set the textmesh invisible
	void SetInvisibleTextMesh(tk2dTextMesh myTextMesh)
	{
		myTextMesh.color = new Color(myTextMesh.color.r, myTextMesh.color.g, myTextMesh.color.b, 0);
	}
	
	// fade in the sprite
	void FadeInSprite()
	{
		// Tweens to the stored colour, alpha included, so an element authored half-transparent
		// fades only up to that alpha, not to full opacity. It stays invisible during StartDelay.
		myTween = HOTween.To(mySprite, FadeDuration, new TweenParms()
			.Prop("color", originalSpriteColor)
			.Delay(StartDelay)
		);
	}
	
	// fade in the textmesh
	void FadeInTextMesh()
	{
		myTextTween = HOTween.To(myTextMesh, FadeDuration, new TweenParms()
			.Prop("color", originalTextMeshColor)
			.Delay(StartDelay)
		);
	}
	
	// warn that an object has been attached to this script having no tk2dSprite or tk2dTextMesh component
	void Alert()
	{
		Debug.LogWarning("The VFX_FadeIn script has been attached to a component without a tk2dSprite or tk2dTextMesh: " + GetObjectPath(string.Empty, gameObject));
	}
	
	// get the object path for an object to see how it relates to its parents
	string GetObjectPath(string path, GameObject obj)
	{
		// Each step prepends the current name and walks up to the root, e.g. Label under Panel
		// under Root gives " /Root /Panel /Label".
		string newPath = " /" + obj.transform.name + path;
		if (obj.transform.parent != null)
		{
			// check parent for its parent and so on
			return GetObjectPath(newPath, obj.transform.parent.gameObject);
		}
		else
		{
			return newPath;
		}
	}
}
