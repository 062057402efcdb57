/*
 * Runs one stage of a two-sided tap game: the stage prefab is spawned on wake, then Start waits
 * for the first touch and loops until the player's trigger enters a goal. Clicks on the left or
 * right half of the screen turn the player and destroy the oldest enemy stored on that side,
 * building a combo. Misses flash an animation, and the third one ends the game. After a clear or a
 * game over, buttons shown on a separate GUI camera are raycast to pick the next scene, and stage
 * progress is kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CameraRelativeControl : MonoBehaviour
{
	private Transform thisTrs;
	public AudioClip se_select,se_goal,se_gameover,se_miss,se_hit;
	public Transform rightTrs;
	public Transform leftTrs;
	private bool atkOnceFlg;
	/// <summary>
	/// Each side is a ring of arrayMax slots, and targetNoR or targetNoL points at the next slot to
	/// hit.
	/// </summary>
	public GameObject[] enemysR;
	public byte countR;
	public byte arrayMax = 10;
	public byte targetNoR;
	public GameObject[] enemysL;
	public byte countL;
	public byte targetNoL;
	private bool oneTopFlg;
	private Ray ray;
	private RaycastHit hit;
	private Vector3 touchPos;
	public TextMesh textM;
	public GameObject textObj;
	public int comboCount;
	private ParticleSystem[] particles;
	private int countParticle;
	private Transform particlesTrs;
	private bool loopFlg;
	private bool gameoverFlg;
	private bool guiTouched;
	private GameObject bt_other,bt_next,bt_retry,bt_return,goal;
	private float atkLag;
	private Camera GUIcamera;
	public bool tenmetuFlg;
	public Animation tenmetuAnime;
	private int missCount;
	public GameObject text_end,text_wait;

	public virtual void Awake()
	{
		stageBurn();
	}
	
	public virtual void init()
	{
		// A far-off point used to build the ray whenever there is no new touch this frame.
		touchPos = new Vector3(999, 999, 999);
		GUIcamera = GameObject.Find("GUICamera").camera;
		thisTrs = transform;
		bt_other = GameObject.Find("Bt_other");
		bt_retry = GameObject.Find("Bt_retry");
		bt_next = GameObject.Find("Bt_next");
		bt_return = GameObject.Find("Bt_select");
		goal = GameObject.Find("goal");
		enemysR = new GameObject[arrayMax];
		enemysL = new GameObject[arrayMax];
		GameObject[] temp = GameObject.FindGameObjectsWithTag("coinPar");
		particles = new ParticleSystem[temp.Length];
		int i =0;
		foreach (GameObject par in temp) {
			particles[i] = par.GetComponent<ParticleSystem>();
			i++;
		}
		// 0.2 slows the blink clip on the waiting text to a fifth of its normal speed.
		text_wait.animation["giji_tenmetu"].speed = 0.2f;
		textObj.SetActive(false);
		goal.SetActive(false);
		text_end.SetActive(false);
		btVisible(false, false, false, false);
		particlesTrs = GameObject.Find("particle_clear").transform;
		particlesTrs.gameObject.SetActive(false);
	}
	
	public virtual IEnumerator Start()
	{
		init();
		NendAdIcon.Instance.Hide();
		// Play only starts after the first touch. The loop then polls every 0.03 s until
		// OnTriggerEnter clears loopFlg at the goal.
		while (Input.touchCount == 0){
			yield return new WaitForSeconds(0.03f);
		}
		text_wait.SetActive(false);
		loopFlg = true;
		while (loopFlg) {
			touchSetting();
			if (oneTopFlg && !guiTouched) StartCoroutine(rayHit());
			yield return new WaitForSeconds(0.03f);
		}
		NendAdIcon.Instance.Show();
		clearEffect();
		yield return new WaitForSeconds(2);
		nextStageSetting(); 
		// After a clear, touches are polled until a button press sets guiTouched.
		while (!guiTouched) {
			touchSetting();
			if (oneTopFlg) StartCoroutine(rayHit());
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	public virtual void Update()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKey(KeyCode.Escape))
			Application.LoadLevel("select");
		// One click per press. While atkLag is above zero, clicks are ignored, and a plain attack
		// starts a 1 s cooldown unless the miss blink is active.
		if (!gameoverFlg && Input.GetMouseButtonDown(0)&& !(atkLag > 0)) {
			atkOnceFlg = true;
			if (!tenmetuFlg) atkLag = 1;
			if (Input.mousePosition.x >= Screen.width/2) {
				atkAnime(rightTrs);
				attackHit(true);
			} else {
				atkAnime(leftTrs);
				attackHit(false);
			}
		}
		if(!(atkLag <= 0)) atkLag -= Time.deltaTime;
	}
	
	public virtual void atkAnime(Transform m_dir)
	{
		thisTrs.LookAt(m_dir);
		// Keeps only the turn around the vertical axis by zeroing the x component of the rotation
		// and then the z component.
		Quaternion	tempRot1 = thisTrs.localRotation;
		tempRot1.x = 0;
		thisTrs.localRotation = tempRot1;
		Quaternion	tempRot2 = thisTrs.localRotation;
		tempRot2.z = 0;
		thisTrs.localRotation = tempRot2;
		// The running attack clip is stopped so that it restarts from the beginning, and idle is
		// queued to follow it.
		if (animation.IsPlaying("atk")){
			animation.Stop();
		}
		animation.Play("atk");
		animation.CrossFadeQueued("idol");
	}
	
	public virtual void OnTriggerEnter(Collider col)
	{
		if(col.transform.tag == "goal" && !gameoverFlg) { 
			loopFlg = false; 
		}
	}
	
	public virtual IEnumerator checkGameOver()
	{
		// The flag lets the end sequence run only once. After 1.5 s the buttons appear with next
		// hidden.
		if (!gameoverFlg) {
			NendAdIcon.Instance.Show();
			text_end.SetActive(true);
			gameoverFlg = true;
			audio.PlayOneShot(se_gameover);
			yield return new WaitForSeconds(1.5f);
			btVisible(true, true, false, true);
			StartCoroutine(popupAid(1));
		}
	}
	
	public virtual void btVisible(bool m_oth, bool m_ret, bool m_nex, bool m_try)
	{
		bt_other.SetActive(m_oth);
		bt_return.SetActive(m_ret);
		bt_next.SetActive(m_nex);
		bt_retry.SetActive(m_try);
	}
	
	public virtual void touchSetting()
	{
		// oneTopFlg is true from the first frame of a touch until release. Only that first frame
		// aims the ray at the pointer; held frames use the far-off point, so each touch presses a
		// button at most once.
		if (Input.touchCount == 0) { 
			oneTopFlg = false;
			ray = GUIcamera.ScreenPointToRay(touchPos);
			atkOnceFlg = false;
		}
		if (Input.touchCount >= 1 && !oneTopFlg) {
			ray = GUIcamera.ScreenPointToRay(Input.mousePosition);
			oneTopFlg = true;
		} else ray = GUIcamera.ScreenPointToRay(touchPos);
	}
	
	public virtual IEnumerator rayHit(){
		// Only layer 10 is tested, out to 50 units.
		int layerMask =  (1 << 10);
		if (Physics.Raycast(ray, out hit, 50, layerMask)){
			if (hit.transform.gameObject.name == "Bt_next"){
				guiTouched = true;
				// For example, a stored stage of 3 becomes 4 before the game scene reloads.
				int tmpInt = PlayerPrefs.GetInt("selectStage", 1) + 1;
				PlayerPrefs.SetInt("selectStage", tmpInt);
				PlayerPrefs.Save();
				audio.PlayOneShot(se_select);
				yield return new WaitForSeconds(0.5f);
				Application.LoadLevel("game");
			} else if (hit.transform.gameObject.name == "Bt_retry"){
				guiTouched = true;
				audio.PlayOneShot(se_select);
				yield return new WaitForSeconds(0.5f);
				Application.LoadLevel("game");
			} else if (hit.transform.gameObject.name == "Bt_select"){
				audio.PlayOneShot(se_select);
				guiTouched = true;
				NendAdIcon.Instance.Hide();
				yield return new WaitForSeconds(0.5f);
				Application.LoadLevel("select");
			} else if (hit.transform.gameObject.name == "Bt_other") {
				gamefeatShow();
			} else if (hit.transform.gameObject.name == "Bt_return") {
				Aid.showDialog();
				Application.LoadLevel("select");
			}
		}		
	}
	
	public virtual void gamefeatShow()
	{
		AndroidJavaObject GfController = new AndroidJavaObject("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");	
		AndroidJavaClass  unityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic< AndroidJavaObject >( "currentActivity" );
		GfController.Call("show", currentActivity );
	}
	
	public virtual void nextStageSetting()
	{
		int slcStg = PlayerPrefs.GetInt("selectStage", 1);
		int clrStg = PlayerPrefs.GetInt("clearStage", 0);
		// Stage 40 shows no next button.
		if (slcStg == 40) btVisible(true, true, false, false);
		else btVisible(true, true, true, false);
		// clearStage only ever rises. Clearing stage 5 when 7 is stored leaves 7.
		if (slcStg > clrStg) PlayerPrefs.SetInt("clearStage", slcStg);
		StartCoroutine(popupAid(slcStg));
	}
	
	public virtual IEnumerator popupAid(int m_stg)
	{
		//広告かAidを出す
		yield return new WaitForSeconds(0.7f);
		// Random.Range with ints excludes the upper bound, so the dialog shows one time in three,
		// or one time in two after stage 15.
		byte aidRnd = (byte)Random.Range(1, 4);
		if (m_stg > 15) aidRnd = (byte)Random.Range(1, 3);
		if (aidRnd == 1) Aid.showDialog();
	}
		
	public virtual void stageBurn()
	{
		int selStg = PlayerPrefs.GetInt("selectStage", 1);
		int n = 0;
		// The loop instantiates only when n reaches selStg, so exactly one prefab loads when
		// selStg is 1 or more, and none when it is 0 or less.
		while(n < selStg){
			n++;
			if (selStg == n) myInstantiate("Stage/Stage"+selStg);
		}
	}
	
	public virtual void myInstantiate(string m_src)
	{
		Instantiate( (GameObject)Resources.Load(m_src, typeof(GameObject)));
	}
	
	public virtual void clearEffect()
	{
		goal.SetActive(true);
		particlesTrs.gameObject.SetActive(true);
		audio.PlayOneShot(se_goal);
	}

	public virtual void attackHit(bool m_R)
	{
		if (m_R) {
			// An empty slot means a miss on that side, and the target index stays put. A hit
			// clears the slot and advances to the next one.
			if (enemysR[targetNoR] != null){
				outParticle(enemysR[targetNoR].transform.position);
				Destroy(enemysR[targetNoR]);
				enemysR[targetNoR] = null;
				targetNoR = countUp(targetNoR, arrayMax);
				comboUp();
			}
		} else {
			if (enemysL[targetNoL] != null){
				outParticle(enemysL[targetNoL].transform.position);
				Destroy(enemysL[targetNoL]);
				enemysL[targetNoL] = null;
				targetNoL = countUp(targetNoL, arrayMax);
				comboUp();
			}
		}
	}
	
	public virtual byte countUp(byte m_cnt, byte m_max)
	{
		m_cnt ++;
		// Wraps the index around: with a max of 10, 9 becomes 0.
		if (m_cnt >= m_max) {m_cnt = 0;}
		return m_cnt;
	}
	
	public virtual void outParticle(Vector3 m_pos) 
	{
		particles[countParticle].Play();
		particles[countParticle].transform.position = m_pos;
		countParticle ++;
		// Cycles through indices 0 to 4, so at least five particle systems tagged coinPar must
		// exist.
		if (countParticle > 4) {countParticle = 0;}
	}
	
	public virtual void comboUp()
	{
		audio.PlayOneShot(se_hit);
		// Each hit clears the cooldown, so the player can chain hits without waiting.
		atkLag = 0;
		comboCount ++;
		// The counter appears from the second hit onward and shows "2" at that point.
		if (comboCount > 1) {
			textObj.SetActive(true);
			textM.text = comboCount + "" ;
		}
	}
	
	public virtual void comboEnd()
	{
		comboCount = 0;
		textM.text = "";
		textObj.SetActive(false);
	}
	
	public virtual IEnumerator animeTenmetu()
	{
		if (!tenmetuFlg) {
			missCount ++ ;
			atkLag = 0;
			// The third miss ends the game and deactivates the object tagged stage. Calls made
			// during the 1 s blink are ignored and do not count.
			if (missCount > 2) {
				StartCoroutine(checkGameOver());
				GameObject.FindGameObjectWithTag("stage").SetActive(false);
			}
			audio.PlayOneShot(se_miss);
			tenmetuAnime.Play("giji_tenmetu");
			tenmetuFlg = true;
			yield return new WaitForSeconds(1);
			tenmetuAnime.Stop();
			tenmetuFlg = false;
		}
	}
}
