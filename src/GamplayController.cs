/*
 * Runs one level of a bubble shooter on a hexagonal grid. A level is read from
 * GlobalVariables.arrayLevel and built as bubbles under the container, each named "row,col", while
 * fieldArray records what fills each cell. Update times the idle and blink warnings, fires on a
 * tap, moves the shot and looks for collisions by finding bubbles by name. parkBubble snaps the
 * shot into a cell, removes a same-colour group of three or more along with anything no longer
 * linked to row 0, and may lower the ceiling or end the level. A win or loss sets isReset and
 * isStart, and Update then counts those down to reset() and startGame().
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class GamplayController : MonoBehaviour {

	/// <summary>
	/// Margin kept between the moving shot and each side wall; setBackground recomputes it from the
	/// scaled diameter.
	/// </summary>
	private float DISTANCE = GlobalVariables.D * 1.5f;
	/// <summary>
	/// Distance the shot moves on each Update call, split into vx and vy by fire().
	/// </summary>
	const float BUBBLE_SPEED = 0.5f;
	
	public GameObject container;
	public GameObject cannon;
	public GameObject cannonContainer;
	public GameObject bubleContainer;
	public GameObject compressser;
	public GameObject hurry;
	public GameObject winner;
	public GameObject loser;
	public GameObject rope;

	public GUIStyle btnChangeBuble;
	public GUIStyle btnSoundOn;
	public GUIStyle btnSoundOff;

	public AudioSource fireAudio;
	public AudioSource reBoundAudio;
	public AudioSource dropBubleAudio;
	public AudioSource parkBubleAudio;
	public AudioSource hurryAudio;
	public AudioSource loseAudio;
	public AudioSource dropCompresserAudio;
	public AudioSource backgroundAudio1;
	public AudioSource backgroundAudio2;

	private GameObject background;
	private GameObject cloud1;
	private GameObject cloud2;

	private GameObject bubbleNext;
	private GameObject bubleFire;
	private GameObject nextHolder;

	/// <summary>
	/// Indexed [row, col]: 0 is an empty cell, any other value is the bubble type plus one.
	/// </summary>
	private int[,] fieldArray;
	/// <summary>
	/// Shots parked since the ceiling last dropped: at 6 the bubbles blink as a warning, at 8 the
	/// ceiling drops and the count restarts.
	/// </summary>
	private int compressDown;

	/// <summary>
	/// Idle ticks, one per timeIdleInterval, since the current shot was loaded; hurry shows above 5
	/// and the shot fires itself at 10.
	/// </summary>
	private int idleCount;

	private float timeIdleInterval = 1f;
	
	private float blinkInterval = 2f;

	private float timeoutToReset = 3f;

	private float timeoutToStart = 3.1f;

	private int currBackgroundMusic;

	/// <summary>
	/// leftX is the scaled half-width of the play area and gives the wall positions at ±leftX. vx
	/// and vy are subtracted from the shot's position each frame. timerIdle and timerblink hold
	/// absolute Time.time deadlines, while timerToReset and timerToStart add up deltaTime.
	/// </summary>
	private float leftX, topY, vx, vy, timerIdle, timerblink, timerToReset, timerToStart;

	/// <summary>
	/// Distinct 0-based bubble types still on the field; the next bubble's colour is drawn only
	/// from these.
	/// </summary>
	private List<int> listRandom;
	private List<string> listChain = new List<string>();
	/// <summary>
	/// Cells reached by getConnections; element 0 is overwritten with "connected" once row 0 is
	/// reached.
	/// </summary>
	private List<string> listConnection = new List<string>();
	/// <summary>
	/// Prefabs indexed by 0-based type; each instance's tag is read as that type plus one.
	/// </summary>
	public List<GameObject> listBuble = new List<GameObject>();

	/// <summary>
	/// Last tapped screen position, which the idle auto-fire aims at; it starts at the screen
	/// centre.
	/// </summary>
	private Vector2 currTouchPosition = new Vector2(Screen.width / 2, Screen.height / 2);

	private RuntimePlatform platform;

	private bool isFire, isContinueIdle, isBlink, isReset, isStart, isMuted;
	
	void Start () {
		if(GoogleAnalytics.instance){
			GoogleAnalytics.instance.LogScreen("MainGame");
		}

		platform = Application.platform;

		nextHolder = GameObject.Find("next-holder");

		hurry.renderer.enabled = false;
		winner.renderer.enabled = false;
		loser.renderer.enabled = false;
		
		listRandom = new List<int>();

		// Must run before startGame, because it sets leftX, R and D, which bubble placement uses.
		setBackground(Random.Range(1, 5));

		startGame();
	}

	private void startGame(){
		backgroundAudio1.Stop();
		backgroundAudio2.Stop();

		// Each level takes 11 strings; for example, with 22 strings level 2 plays (22 is not above
		// 22) but level 3 (33) loads the EndGame scene.
		if(GlobalVariables.currentLevel * 11 > GlobalVariables.arrayLevel.Count){
			GlobalVariables.isGamePlaying = false;
			Application.LoadLevel("EndGame");

		}else {
			int r = Random.Range(0, 2);

			if(r == 0){
				if(!isMuted){
					currBackgroundMusic = 0;
					backgroundAudio1.Play();	
				}
			}else {
				if(!isMuted){
					currBackgroundMusic = 1;
					backgroundAudio2.Play();
				}
			}

			fieldArray = new int[GlobalVariables.ROWS, GlobalVariables.COLUMNS];

			// Order matters: placeBubble fills fieldArray and listRandom, initContainer moves the
			// filled container under the compressor, loadBubleNext draws a preview from
			// listRandom, and loadBuble needs that preview to make the shot.
			placeCannon();
			placeContainer();
			placeBubble(GlobalVariables.currentLevel);
			initContainer();

			loadBubleNext();
			loadBuble();

			isContinueIdle = true;
			
			timerIdle = Time.time + timeIdleInterval;
			
			timerblink = Time.time + blinkInterval;
			
			isBlink = false;

			GlobalVariables.isGamePlaying = true;

			winner.renderer.enabled = false;
			loser.renderer.enabled = false;
			hurry.renderer.enabled = false;
		}
	}

	void Update () {
		if(GlobalVariables.isGamePlaying){
			// Runs about once per second while idle counting is on; loadBuble turns it back on for
			// each new shot.
			if(isContinueIdle && Time.time >= timerIdle){
				handleIdleTime();

				timerIdle = Time.time + timeIdleInterval;
			}
			
			// Blinking is armed by checkCompresserDown and runs only once, because handleBlinkTime
			// clears isBlink.
			if(isBlink && Time.time >= timerblink){
				handleBlinkTime();
				
				timerblink = Time.time + blinkInterval;
			}
		   
			if (platform == RuntimePlatform.Android ||
	           		platform == RuntimePlatform.BlackBerryPlayer ||
	           		platform == RuntimePlatform.IPhonePlayer) {
				if(Input.touchCount > 0){
					// Only the first touch counts, and only when it ends.
					if(Input.GetTouch(0).phase == TouchPhase.Ended){
						currTouchPosition = Input.GetTouch(0).position;
						if(!isFire && currTouchPosition.y > Mathf.Max(100, Screen.width / 6f)){
							fire(Input.GetTouch(0).position);
						}
					}
				}
			}else {
		   		// Taps are ignored in the lowest 100 pixels, or up to the swap button's top (a sixth
		   		// of the width) on wider screens, where the swap and mute buttons sit, so pressing a
		   		// button doesn't also fire. Input coordinates start at the bottom of
		   		// the screen.
		   		if(Input.GetMouseButtonDown(0)){
					currTouchPosition = Input.mousePosition;
					if(!isFire && currTouchPosition.y > Mathf.Max(100, Screen.width / 6f))
						fire(Input.mousePosition);
				}
			}

			// A shot in flight keeps the idle count at 0, so hurry and auto-fire can't trigger
			// while it moves.
			if(bubleFire != null && isFire){
				idleCount = 0;

				float x = bubleFire.transform.position.x;
				float y = bubleFire.transform.position.y;

				// At either wall the shot is clamped inside the margin and its horizontal velocity
				// is flipped, so it bounces.
				if(x < -leftX + DISTANCE){
					x = -leftX + DISTANCE;
					vx *= -1;

					if(!isMuted)	reBoundAudio.Play();
				}
				
				if(x > leftX - DISTANCE){
					x = leftX - DISTANCE;
					vx *= -1;
					
					if(!isMuted)	reBoundAudio.Play();
				}
				
				// fire() stores a velocity that points away from the target, so subtracting it
				// moves the shot toward the tapped point.
				x -= vx;
				y -= vy;

				bubleFire.transform.position = new Vector3(x, y, 0);

				// Past the container's top row the shot parks in row 0 with no neighbour.
				if(y > container.transform.position.y){
					parkBubble(0, null);
				}else {
					bool isComplete = false;
					
					for(int i = 0; i < fieldArray.GetLength(0); i++){
						for(int j = 0; j < fieldArray.GetLength(1); j++){
							GameObject buble = GameObject.Find(i.ToString() + "," + j.ToString());
							if(buble != null && buble.GetComponent<BubbleController>().isLive){
								if(collide(buble)){
									isFire = false;
									
									// If the shot's centre is at least R above the bubble it hit,
									// it joins that bubble's row; otherwise it goes in the row
									// below.
									if(bubleFire.transform.position.y >= buble.transform.position.y + GlobalVariables.R){
										parkBubble(i, buble);
									}else {
										parkBubble(i + 1, buble);
									}
									
									isComplete = true;
								}
							}
						}
						// The outer scan stops after the row in which a hit was handled.
						if(isComplete)	break;
					}
				}
			}
			
			checkBubleDown();
		}else {
			// Both countdowns run only after a win or loss; reset finishes at 3 s and startGame at
			// 3.1 s, so the old field is cleared before the new one is built.
			if(isReset){
				if(timerToReset >= timeoutToReset){
					timerToReset = 0;
					isReset = false;
					
					reset();
				}else {
					timerToReset += Time.deltaTime;
				}
			}

			if(isStart){
				if(timerToStart >= timeoutToStart){
					isStart = false;
					timerToStart = 0;
					
					startGame();
				}else {
					timerToStart += Time.deltaTime;
				}
			}
		}
	}

	private void handleIdleTime(){
		idleCount += 1;
		// From the sixth tick on, the hurry sign shows and its sound plays again on every tick.
		if(idleCount > 5){
			hurry.renderer.enabled = true;

			if(!isMuted)	hurryAudio.Play();
		}
		// After about ten seconds idle the shot fires itself toward the last tapped point, and
		// idle counting stops until the next shot loads.
		if(idleCount >= 10){
			idleCount = 0;

			hurry.renderer.enabled = false;

			if(hurryAudio.isPlaying)	hurryAudio.Stop();

			isContinueIdle = false;
			
			if(!isFire && GlobalVariables.isGamePlaying){
				fire(currTouchPosition);
			}
		}
	}

	private void handleBlinkTime(){
		for (int j = 0; j < GlobalVariables.COLUMNS; j++) {
			for (int i = 0; i < GlobalVariables.ROWS; i++) {
				GameObject buble = GameObject.Find(i.ToString() + "," + j.ToString());
				
				if(buble != null && buble.GetComponent<BubbleController>().isLive && !buble.GetComponent<BubbleController>().isBlink){
					// Cleared as soon as any live bubble is started, so the blink happens only
					// once per warning.
					isBlink = false;
					
					// The delay grows by 0.01 per column, e.g. 0.05 for column 5, so bubbles
					// further right start later.
					buble.GetComponent<BubbleController>().setTimeOut(j * 0.01f);
				}
			}
		}
	}

	private void reset(){
		setBackground(Random.Range(1, 5));

		// Removes the placed bubbles and the current shot, which loadBuble parents to the
		// container.
		foreach(Transform child in container.transform){
			Destroy(child.gameObject);
		}
		
		for(int i = 0; i < fieldArray.GetLength(0); i++){
			for(int j = 0; j < fieldArray.GetLength(1); j++){
				fieldArray[i, j] = 0;
			}
		}

		listChain.Clear();
		listConnection.Clear();
		listRandom.Clear();
		
		// startGame's initContainer then lowers the compressor by one diameter and puts the
		// container under it.
		compressser.transform.position = new Vector3(0, 5.731687f, 0);
		
		idleCount = 0;
		compressDown = 0;

		hurry.renderer.enabled = false;
	}

	private void placeContainer(){
		for(int i = 0; i < GlobalVariables.ROWS; i++){
			for(int j = 0; j < GlobalVariables.COLUMNS; j++){
				fieldArray[i, j] = 0;
			}
		}
	}

	private void placeCannon(){

	}

	private void setBackground(int type){
		if(background != null){
			Destroy(background);
			background = null;
			Destroy(cloud1);
			Destroy(cloud2);
		}

		switch(type){
		case 1:
			background = Instantiate(Resources.Load("bg-morning", typeof(GameObject))) as GameObject;
			cloud1 = Instantiate(Resources.Load("cloud1", typeof(GameObject))) as GameObject;
			cloud2 = Instantiate(Resources.Load("cloud2", typeof(GameObject))) as GameObject;
			break;

		case 2:
			background = Instantiate(Resources.Load("bg-afternoon", typeof(GameObject))) as GameObject;
			cloud1 = Instantiate(Resources.Load("cloud1", typeof(GameObject))) as GameObject;
			cloud2 = Instantiate(Resources.Load("cloud2", typeof(GameObject))) as GameObject;
			break;

		case 3:
			background = Instantiate(Resources.Load("bg-evening", typeof(GameObject))) as GameObject;
			cloud1 = Instantiate(Resources.Load("cloud1_1", typeof(GameObject))) as GameObject;
			cloud2 = Instantiate(Resources.Load("cloud2_1", typeof(GameObject))) as GameObject;
			break;

		case 4:
			background = Instantiate(Resources.Load("bg-night", typeof(GameObject))) as GameObject;
			cloud1 = Instantiate(Resources.Load("cloud1_2", typeof(GameObject))) as GameObject;
			cloud2 = Instantiate(Resources.Load("cloud2_2", typeof(GameObject))) as GameObject;
			break;

		default:
			background = Instantiate(Resources.Load("bg-morning", typeof(GameObject))) as GameObject;
			cloud1 = Instantiate(Resources.Load("cloud1", typeof(GameObject))) as GameObject;
			cloud2 = Instantiate(Resources.Load("cloud2", typeof(GameObject))) as GameObject;
			break;
		}

		leftX = 0;
		topY = 0;

		// R and D go back to their base values first, because they are multiplied by scaleRatioX
		// below; otherwise each new background would scale them again.
		GlobalVariables.R = 0.38f;
		GlobalVariables.D = 0.76f;
		DISTANCE = GlobalVariables.D * 1.5f;
		
		// Example: a background 7.6 wide with R 0.38 gives 3.8 + 0.38 + 0.19 = 4.37 before
		// scaling.
		leftX = (background.renderer.bounds.size.x / 2) + GlobalVariables.R + GlobalVariables.R / 2;
		topY = (background.renderer.bounds.size.y / 2) - GlobalVariables.D;

		leftX *= GlobalVariables.scaleRatioX;
		topY *= GlobalVariables.scaleRatioY;

		GlobalVariables.R *= GlobalVariables.scaleRatioX;
		GlobalVariables.D = GlobalVariables.R * 2;
		DISTANCE *= GlobalVariables.scaleRatioX;

		// The rope, the losing line for checkBubleDown, sits 2.2 units above the background's
		// lower half-height.
		rope.transform.position = new Vector3(rope.transform.position.x, (-background.renderer.bounds.size.y / 2) + 2.2f, 0);
	}
	
	private void initContainer(){
		if(container != null){
			// The compressor drops by one diameter and the container hangs one radius below it, so
			// row 0 touches the compressor.
			compressser.transform.position = new Vector3(0, compressser.transform.position.y - GlobalVariables.D, 0);

			container.transform.position = new Vector3(container.transform.position.x, compressser.transform.position.y - GlobalVariables.R, 0);
		}
	}

	private void placeBubble(int level){
		// Only the first 10 of the level's 11 strings are placed.
		for(int i = 0; i < 10; i++){
			for(int j = 0; j < GlobalVariables.COLUMNS; j++){
				// '-' marks an empty cell and digits 0-7 pick bubble_1 to bubble_8; a short string
				// leaves its remaining columns empty.
				if(j < seekLevel(level)[i].Count && seekLevel(level)[i][j] != '-'){
					int type = int.Parse(seekLevel(level)[i][j].ToString());
					
					GameObject buble = null;
					
					switch(type){
					
					case 0:
						buble = Instantiate(Resources.Load("bubble_1", typeof(GameObject))) as GameObject;
						break;
						
					case 1:
						buble = Instantiate(Resources.Load("bubble_2", typeof(GameObject))) as GameObject;
						break;
						
					case 2:
						buble = Instantiate(Resources.Load("bubble_3", typeof(GameObject))) as GameObject;
						break;
						
					case 3:
						buble = Instantiate(Resources.Load("bubble_4", typeof(GameObject))) as GameObject;
						break;
						
					case 4:
						buble = Instantiate(Resources.Load("bubble_5", typeof(GameObject))) as GameObject;
						break;
						
					case 5:
						buble = Instantiate(Resources.Load("bubble_6", typeof(GameObject))) as GameObject;
						break;
						
					case 6:
						buble = Instantiate(Resources.Load("bubble_7", typeof(GameObject))) as GameObject;
						break;
						
					case 7:
						buble = Instantiate(Resources.Load("bubble_8", typeof(GameObject))) as GameObject;
						break;
						
					}
					
					buble.transform.parent = container.transform;
					buble.name = i + "," + j;
					
					// Odd rows sit R further right than even rows (2D − (R + D) = R), and rows are
					// R·√3 apart, which packs the circles tightly; with R 0.38 that is about
					// 0.658.
					if(i % 2 == 0){
						buble.transform.localPosition = new Vector3(GlobalVariables.R + j * GlobalVariables.D - leftX + GlobalVariables.D, -i * GlobalVariables.R * Mathf.Sqrt(3), 0);
					}else {
						if(j < 7){
							buble.transform.localPosition = new Vector3(2 * GlobalVariables.D + j * GlobalVariables.D - leftX, -i * GlobalVariables.R * Mathf.Sqrt(3), 0);
						}
					}
					
					// Stores type + 1 so that 0 can mean empty.
					fieldArray[i, j] = type + 1;
					
					if(!listRandom.Contains(type)){
						listRandom.Add(type);
					}
				}
			}
		}
	}
	
	private void loadBubleNext(){
		if(listRandom.Count > 0){
			if(bubbleNext != null){
				Destroy(bubbleNext);
				bubbleNext = null;

				// Random.Range with int bounds excludes the maximum, so s indexes listRandom.
				int s = Random.Range(0, listRandom.Count);
				if(s < listRandom.Count){
					bubbleNext = Instantiate(listBuble[listRandom[s]]) as GameObject;
				}else {
					bubbleNext = Instantiate(listBuble[listRandom[s - 1]]) as GameObject;
				}
			}else {
				int t = Random.Range(0, listRandom.Count);
				if(t < listRandom.Count){
					bubbleNext = Instantiate(listBuble[listRandom[t]]) as GameObject;
				}else {
					bubbleNext = Instantiate(listBuble[listRandom[t - 1]]) as GameObject;
				}
			}

			// The preview sits at next-holder's x, one diameter above the background's lower
			// half-height.
			bubbleNext.transform.position = new Vector3(nextHolder.transform.position.x, -background.renderer.bounds.size.y / 2 + GlobalVariables.D, 0);
		}
	}

	private List<List<char>> seekLevel(int level){
		List<List<char>> chars = new List<List<char>>();
		
		// Level n uses strings (n−1)·11 to (n−1)·11+10; for example, level 2 reads entries 11 to
		// 21.
		int i = (level - 1) * 11;
		for(int k = i + 11, j = i; j < k; j++){
			// Whitespace and line breaks are stripped and written back to arrayLevel, so every
			// character that remains is a cell.
			GlobalVariables.arrayLevel[j] = Regex.Replace(GlobalVariables.arrayLevel[j], @"[\s\r\n]", string.Empty);
			
			chars.Add(new List<char>(GlobalVariables.arrayLevel[j]));
		}
		
		return chars;
	}

	private void loadBuble(){
		isContinueIdle = true;

		idleCount = 0;
		// A deadline of 0 lets the next Update count the first idle tick at once.
		timerIdle = 0;

		if(bubbleNext != null){
			// The new shot takes the preview's type, and loadBubleNext below then replaces the
			// preview.
			int type = int.Parse(bubbleNext.tag) - 1;

			if(bubleFire != null){
				Destroy(bubleFire);
				bubleFire = null;
				
				bubleFire = Instantiate(listBuble[type]) as GameObject;
			}else {
				bubleFire = Instantiate(listBuble[type]) as GameObject;
			}
			
			bubleFire.transform.parent = container.transform;
			bubleFire.transform.position = bubleContainer.transform.position;

			int t = 0;
			// Rebuilt from fieldArray so colours already cleared from the field stop being
			// offered.
			listRandom.Clear();
			
			for(int i = 0; i < fieldArray.GetLength(0); i++){
				for(int j = 0; j < fieldArray.GetLength(1); j++){
					t = fieldArray[i, j] - 1;
					if(t != -1 && !listRandom.Contains(t)){
						listRandom.Add(t);
					}
				}
			}
			
			loadBubleNext();
		}
	}

	private void fire(Vector2 position){
		if(hurryAudio.isPlaying){
			hurryAudio.Stop();
		}

		hurry.renderer.enabled = false;

		if(!isMuted)	fireAudio.Play();

		Vector3 touchPoint = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y));

		// The cannon's rotation is the angle from the cannon to the tap in degrees, minus 90.
		float angle = getAngle(touchPoint.x, touchPoint.y, cannonContainer.transform.position.x, cannonContainer.transform.position.y) - 90;
		
		cannonContainer.transform.rotation = Quaternion.Euler(0, 0, angle);
		
		float rad = (angle - 90) * Mathf.PI / 180f;

		// Example: a tap straight above the cannon gives atan2 = 90°, an angle of 0 and rad −90°,
		// so vx = 0 and vy = −0.5; subtracting vy moves the shot up 0.5 per frame.
		vx = BUBBLE_SPEED * Mathf.Cos(rad);
		vy = BUBBLE_SPEED * Mathf.Sin(rad);

		isFire = true;
	} 

	private float getAngle(float x1, float y1, float x2, float y2){
		// Angle in degrees, from −180 to 180, of the vector from (x2, y2) to (x1, y1).
		return Mathf.Atan2(y1 - y2, x1 - x2) * (180 / Mathf.PI);
	}

	private void parkBubble(int row, GameObject collidBuble){
		isFire = false;

		// A shot that meets row 12 from below still parks in the field's last row.
		if(row > 12)	row = 12;

		int col = 0;

		if(row % 2 == 0){
			// Inverts the x formula placeBubble uses for each row parity and rounds to the nearest
			// column.
			col = (int)Mathf.Round((bubleFire.transform.position.x - GlobalVariables.D - GlobalVariables.R + leftX) / GlobalVariables.D);
		}else {
			col = (int)Mathf.Round((bubleFire.transform.position.x - 2 * GlobalVariables.D + leftX) / GlobalVariables.D);
		}
		
		int type = int.Parse(bubleFire.tag) - 1;

		if(col < 0)	col = 0;

		if(collidBuble != null){
			// x + vx is where the shot stood one step before; if the target cell is taken, the
			// column next to it on that side is tried.
			if(bubleFire.transform.position.x + vx < collidBuble.transform.position.x){
				if(fieldArray[row, col] != 0){
					if(col > 0)	col -= 1;

					if(fieldArray[row, col] != 0){
						if(col < 7 && fieldArray[row, col + 1] == 0){
							col += 1;
						}
					}
				}
			}else {
				if(fieldArray[row, col] != 0){
					if(col < 7)	col += 1;

					if(fieldArray[row, col] != 0){
						if(col > 0 && fieldArray[row, col - 1] == 0){
							col -= 1;
						}
					}
				}
			}
		}else {
			if(col < 7){
				if(fieldArray[row, col] != 0){
					col += 1;
				}
			}
		}

		// Odd rows are laid out with only columns 0-6 (see placeBubble), so column 7 there moves
		// left if that cell is free, or else one row down.
		if(col == 7 && row % 2 != 0){
			if(fieldArray[row, col - 1] == 0){
				col -= 1;
			}else {
				if(fieldArray[row + 1, col] == 0){
					row += 1;
				}
			}
		}

		fieldArray[row, col] = type + 1;

		GameObject buble = Instantiate(listBuble[type]) as GameObject;

		float x;
		float y;
		
		if(row % 2 == 0){
			x = GlobalVariables.R + col * GlobalVariables.D - leftX + GlobalVariables.D;
		}else {
			x = 2 * GlobalVariables.D + col * GlobalVariables.D - leftX;
		}

		// Unlike placeBubble, this is a world y, so the container's current y is added.
		y = -row * GlobalVariables.R * Mathf.Sqrt(3) + container.transform.position.y;

		buble.transform.parent = container.transform;
		buble.transform.position = new Vector3(x, y, 0);
		buble.name = row + "," + col;
		
		listChain.Clear();
		getChain(row, col);
		
		// The group includes the new bubble, so three or more touching bubbles of one type are
		// cleared.
		if(listChain.Count > 2){
			for(int i = 0; i < listChain.Count; i++){
				GameObject bub = GameObject.Find(listChain[i]);
				bub.GetComponent<BubbleController>().isLive = false;
				string[] arr = listChain[i].Split(',');
				fieldArray[int.Parse(arr[0]), int.Parse(arr[1])] = 0;
			}
			
			// Clearing a group can cut other bubbles off from row 0; those drop as well.
			removeNotConnected();

			if(!isMuted)	dropBubleAudio.Play();
		}else {
			if(!isMuted)	parkBubleAudio.Play();
		}
		// Each parked shot counts toward the ceiling drop, whether or not it cleared anything.
		compressDown += 1;
		checkCompresserDown();
		loadBuble();

		// A win raises the level and saves it under the PlayerPrefs key "level" before the delayed
		// reset and restart.
		if(checkComplete()){
			GlobalVariables.isGamePlaying = false;
			
			winner.renderer.enabled = true;
			GlobalVariables.currentLevel++;
			
			PlayerPrefs.SetInt("level", GlobalVariables.currentLevel);
			PlayerPrefs.Save();
			
			isReset = true;
			isStart = true;
		}
	}

	private void getChain(int row, int col){
		listChain.Add(row + "," + col);
		
		// Same-row and same-column neighbours are always included, plus the diagonal column −1 on
		// even rows or +1 on odd rows, which gives six hex neighbours. Example: even (2,3) reaches
		// (2,2), (2,4), (1,2), (1,3), (3,2) and (3,3).
		int offset = row % 2;
		int val = fieldArray[row, col];
		
		for(int i = -1; i <= 1; i++){
			for(int j = -1; j <= 1; j++){
				if(i != 0 || j != 0){
					if(i == 0 || j == 0 || (j == -1 && offset == 0) || (j == 1 && offset == 1)){
						if(isNewChain(row + i, col + j, val)){
							getChain(row + i, col + j);
						}
					}
				}
			}
		}
	}
	
	private int getValue(int row, int col){
		if(row >= 0 && col >= 0 && row < GlobalVariables.ROWS && col < GlobalVariables.COLUMNS){
			return fieldArray[row, col];
		}
		
		// Out-of-range cells return −1, which isNewChain and isNewConnection reject.
		return -1;
	}

	private bool isNewChain(int row, int col, int val){
		return (val == getValue(row , col) && getValue(row , col) > 0 && !listChain.Contains(row + "," + col));
	}
	
	private bool collide(GameObject buble){
		float rx = buble.transform.position.x - bubleFire.transform.position.x;
		float ry = buble.transform.position.y - bubleFire.transform.position.y;
		
		float distance = Mathf.Sqrt(rx * rx + ry * ry);
		
		// Centres closer than 1.5·R count as a hit; with R 0.38 that is 0.57.
		return (distance <= GlobalVariables.D - GlobalVariables.R / 2);
	}

	private void checkBubleDown(){
		// lastRow ends up as the last row holding any bubble, because the break only leaves the
		// inner loop.
		int lastRow = 0;
		
		for(int i = 0; i < GlobalVariables.ROWS; i++){
			for(int j = 0; j < GlobalVariables.COLUMNS; j++){
				if(fieldArray[i, j] != 0){
					lastRow = i;
					break;
				}
			}
		}

		// Loses once the lowest occupied row sits more than 0.5 below the rope; after that
		// isGamePlaying is false and this check stops running.
		if(container.transform.position.y - lastRow * GlobalVariables.R * Mathf.Sqrt(3) < rope.transform.position.y - 0.5f){
			GlobalVariables.isGamePlaying = false;
			isContinueIdle = false;
			isBlink = false;
			loser.renderer.enabled = true;

			if(!isMuted)	loseAudio.Play();
			
			// Every remaining bubble, found by name, is frozen for the loss screen.
			for(int i = 0; i < fieldArray.GetLength(0); i++){
				for(int j = 0; j < fieldArray.GetLength(1); j++){
					GameObject buble = GameObject.Find(i.ToString() + "," + j.ToString());
					
					if(buble != null){
						buble.GetComponent<BubbleController>().isFrozen = true;
					}
				}
			}
			
			isReset = true;
			isStart = true;
		}
	}
	
	private void removeNotConnected(){
		// Row 0 is attached to the ceiling, so only rows from 1 down are checked.
		for(int i = 1; i < GlobalVariables.ROWS; i++){
			for(int j = 0; j < GlobalVariables.COLUMNS; j++){
				if(getValue(i, j) > 0){
					listConnection.Clear();
					getConnections(i, j);
					
					// Cells are cleared during the scan, so cells checked later see the field
					// without them.
					if(!listConnection[0].Equals("connected")){
						GameObject bub = GameObject.Find(i.ToString() + "," + j.ToString());
						bub.GetComponent<BubbleController>().isLive = false;
						
						fieldArray[i, j] = 0;
					}
				}
			}
		}
	}

	private void checkCompresserDown(){
		// After six shots the blink warns that the ceiling will drop two shots later.
		if(compressDown == 6 && !isBlink){
			isBlink = true;
		}

		// The ceiling and container drop by one radius, which brings every bubble closer to the
		// rope.
		if(compressDown == 8){
			if(!isMuted)	dropCompresserAudio.Play();

			float compresserY = compressser.transform.position.y;
			float containerY = container.transform.position.y;
			
			compresserY -= GlobalVariables.R;
			containerY -= GlobalVariables.R;
			
			compressser.transform.position = new Vector3(compressser.transform.position.x, compresserY, 0);
			
			container.transform.position = new Vector3(container.transform.position.x, containerY, 0);
			
			compressDown = 0;
			
			isBlink = false;
		}
	}
	
	private bool checkComplete(){
		bool res = true;
		
		bool isBreak = false;

		for(int i = 0; i < GlobalVariables.ROWS; i++){
			for(int j = 0; j < GlobalVariables.COLUMNS; j++){
				// Any occupied cell means the level is not cleared, and the scan stops after that
				// row.
				if(fieldArray[i, j] != 0){
					res = false;
					isBreak = true;
				}
			}
			
			if(isBreak)		break;
		}
		
		return res;
	}
	
	private bool isNewConnection(int row, int col){
		return (getValue(row , col) > 0 && !listConnection.Contains(row + "," + col));
	}

	private void getConnections(int row, int col){
		listConnection.Add(row + "," + col);
		
		int offset = row % 2;
		
		for(int i = -1; i <= 1; i++){
			for(int j = -1; j <= 1; j++){
				if(i != 0 || j != 0){
					if(i == 0 || j == 0 || (j == -1 && offset == 0) || (j == 1 && offset == 1)){
						if(isNewConnection(row + i, col + j)){
							// Reaching row 0 marks the group as anchored; row 0 cells themselves
							// are never expanded.
							if(row + i == 0){
								listConnection[0] = "connected";
							}else {
								getConnections(row + i, col + j);
							}
						}
					}
				}
			}
		}
	}

	void OnGUI(){
		displayBtnChangeBuble();
		displayBtnMute();
		displayTextLevel();
	}

	void displayBtnChangeBuble(){
		// The button is drawn and takes clicks even while a shot flies, but shot and preview only
		// trade objects and positions when none is moving.
		if(GUI.Button(new Rect(Screen.width / 2f + Screen.width / 8f, Screen.height - Screen.width / 6f, Screen.width / 10f, Screen.width / 10f), string.Empty, btnChangeBuble) && !isFire){
			Vector3 firePosition = bubleFire.transform.position;
			Vector2 nextPosition = bubbleNext.transform.position;
			GameObject tmp = bubleFire;
			
			bubleFire = bubbleNext;
			bubbleNext = tmp;
			
			bubleFire.transform.position = firePosition;
			bubbleNext.transform.position = nextPosition;
		}
	}

	void displayBtnMute(){
		if(isMuted){
			// The button sits a seventh of the width in from the left and up from the bottom;
			// unmuting starts whichever track was chosen last.
			if(GUI.Button(new Rect(Screen.width / 7f, Screen.height - Screen.width / 7f, Screen.width / 8f, Screen.width / 8f), string.Empty, btnSoundOff)){
				isMuted = false;
				
				if(currBackgroundMusic == 0)	backgroundAudio1.Play();
				else 		backgroundAudio2.Play();
			}
		}else {
			if(GUI.Button(new Rect(Screen.width / 7f, Screen.height - Screen.width / 7f, Screen.width / 8f, Screen.width / 8f), string.Empty, btnSoundOn)){
				isMuted = true;
				
				if(backgroundAudio1.isPlaying)	backgroundAudio1.Pause();
				if(backgroundAudio2.isPlaying)	backgroundAudio2.Pause();
			}
		}
	}

	void displayTextLevel(){
		GUIStyle style = new GUIStyle();
		// Example: a 1080-pixel-wide screen gives a font size of 43.
		style.fontSize = (int)Mathf.Floor(Screen.width / 25f);
		style.fontStyle = FontStyle.Bold;
		style.normal.textColor = Color.black;
		Rect position = new Rect(Screen.width / 15f, Screen.height - Screen.height / 6.5f, 60, 32);
		GUI.Label(position, "Level " + GlobalVariables.currentLevel, style);
	}
}
