/*
 * Drives a screen fade from the shared game_data. Each frame fade_white is shaped into an opacity
 * that shows or hides the quad and white overlays, zooms the quad's texture and tints the white
 * overlay with the color that fade_idx selects.
 */
using UnityEngine;

public class fader : MonoBehaviour {

	public GameObject quad;
	public GameObject white;

	float fade_value;

	public Color[] colors;
	public Texture[] textures;

	game_data _gamedata;
	
	void Start () {

		// Update does nothing until this runs, because _gamedata is null before Start; fade_white
		// 1 starts both overlays at full opacity.
		_gamedata = game_data.Instance();

		_gamedata.fade_white = 1.0f;
	}

	void Awake()
	{

	}

	// Update is called once per frame
	void Update () {

		if(_gamedata == null) return;

		// Both textures and colors need an entry at fade_idx, or indexing throws.
		if(quad)
			quad.GetComponent<UnityEngine.UI.Image>().material.mainTexture = textures[ _gamedata.fade_idx ];

		// Maps fade_white through a quarter sine, since 1.57 is about pi/2; 0.5 gives about 0.71,
		// and 1.0 gives about 1; past 1.0 it falls again.
		fade_value = Mathf.Sin( _gamedata.fade_white * 1.57f );
		// Clamping turns negative sine values, from fade_white below 0 or above 2, into 0, which
		// hides both overlays.
		fade_value = Mathf.Clamp( fade_value , 0.0f , 1.0f );



		if( fade_value <= 0 ) {

			if(quad)
				quad.GetComponent<UnityEngine.UI.Image>().enabled = false;

			if(white)
				white.GetComponent<UnityEngine.UI.RawImage>().enabled = false;

			if(quad)
				quad.GetComponent<UnityEngine.UI.Image>().material.mainTexture = textures[ _gamedata.fade_idx ];

		}else{

			if(quad)
				quad.GetComponent<UnityEngine.UI.Image>().enabled = true;

			if(white)
				white.GetComponent<UnityEngine.UI.RawImage>().enabled = true;			

			// Scale 8v with offset -4v+0.5 keeps texture coordinate 0.5 at the quad's centre, so
			// it zooms about its middle; v=0.5 gives scale 4, offset -1.5.
			if(quad)
				quad.GetComponent<UnityEngine.UI.Image>().material.mainTextureScale = new Vector2(fade_value*8, fade_value*8);

			if(quad)
				quad.GetComponent<UnityEngine.UI.Image>().material.mainTextureOffset = new Vector2(-fade_value*4 + 0.5f , -fade_value*4 + 0.5f );
						
			Color white_color = colors[ _gamedata.fade_idx ];

			if(white)
				white.GetComponent<UnityEngine.UI.RawImage>().color = new Color( white_color.r , white_color.g , white_color.b , fade_value );
	
		}

	}

}
