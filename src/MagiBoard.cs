/*
 * Manages boards, which are screen-sized sections of a level, each framed by its own PaintCamera.
 * Every board adds itself to a static list in Init and tracks a single static Current board. Init
 * pulls the paint camera back until the exit and the spawn point fit inside its view. It also
 * turns the local limit offsets into world values, then activates the board if it is the pending
 * respawn or the default. ActivateBoard hands over from the previous board, places the hero and
 * the main camera, and resets the painter; it can also run a camera intro animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagiBoard : MagiMono
{
	/// <summary>
	/// Init moves this camera, IsInBoard and the gizmos test points against its viewport, and
	/// ActivateBoard passes it to the main camera and the painter.
	/// </summary>
	public Camera PaintCamera = null;

	public bool TeleportHeroOnActivation = true;
	public bool TeleportHeroOnDeath = true;
	public MagiHeroSpawn SpawnPoint = null;
	public bool DefaultBoard = false;

	public GameObject noGoBackWall = null;
	public GameObject exit = null;
	/// <summary>
	/// World-space limits that Init fills from the serialized local offsets below; they are not
	/// saved and stay zero until Init runs.
	/// </summary>
	[System.NonSerialized]
	public float CameraLowerPosition;
	[System.NonSerialized]
	public float MagieHeroLowerPosition;

	[Header("Clue")]
	public GameObject[] Clues;

	/// <summary>
	/// Offsets run along the board's local up or right axis: for a board at y=5 with no rotation or
	/// scale, -10 gives a world lower limit of -5.
	/// </summary>
	[Tooltip("The camera can't be under this line (Relative Position)")]
	[SerializeField]
	private float _CameraLowerPosition = -10;
	[Tooltip("The main character die if he is under this line (Relative Position)")]
	[SerializeField]
	private float _MagieHeroLowerPosition = -10;

	public bool isAutoScroll = false;
	public MagiAvailablePowerSetup Powers = new MagiAvailablePowerSetup();

	public bool lockCameraRight = false;
	[System.NonSerialized]
	public float CameraRightPosition;
	[SerializeField]
	private float _CameraRightPosition = 10;

	/// <summary>
	/// Viewport inset: with 0.03, a point counts as inside only when x and y are both strictly
	/// between 0.03 and 0.97.
	/// </summary>
	public float CameraRepositionOffset = 0.03f;

	public bool cameraPlayAnimationBeforeActivateBoard = false;
	public bool playAnimationOnlyOnce = false;

	/// <summary>
	/// Name of the board to reactivate after a checkpoint; when it is empty, no checkpoint is
	/// pending and Init falls back to the DefaultBoard.
	/// </summary>
	private static string RespawnName = string.Empty;
	private static MagiBoard Current;
	private static Vector3 RespawnCamPos;
	private static List<MagiBoard> All = new List<MagiBoard>();
	private Coroutine _coroutineAnimationIntro = null;

	/// <summary>
	/// Stores the current board's name (empty if none) and a camera position, so that board
	/// reactivates in its next Init and ActivateBoard puts the main camera back there.
	/// </summary>
	public static void SetCurrentAsRespawn(Vector3 a_curCamPos)
	{
		RespawnName = (Current == null) ? string.Empty : Current.name;
		RespawnCamPos = a_curCamPos;
	}
	
	public static MagiBoard GetCurrent()
	{
		// With no current board, Init runs again on every board in the scene so that the respawn
		// or default board can activate; the result can still be null.
		if (Current == null)
		{
			MagiBoard[] lBoards = GameObject.FindObjectsOfType<MagiBoard>();
			for (int i = 0; i < lBoards.Length; ++i)
				lBoards[i].Init();
		}

		return Current;
	}

	public static List<MagiBoard> GetAllBoards()
	{
		return All;
	}

	/// <summary>
	/// Clears the registry and any pending checkpoint but leaves Current unchanged.
	/// </summary>
	public static void WipeBoards()
	{
		All.Clear();
		RespawnName = string.Empty;
	}

	/// <summary>
	/// Empty overrides keep MagiMono's pause loop from logging an error for boards.
	/// </summary>
	protected override void  Pause() {}
	protected override void  UnPause() {}

	public bool IsInBoard(Vector3 pos)
	{
		Vector3 lPos = PaintCamera.WorldToViewportPoint(pos);
		if (lPos.x - CameraRepositionOffset > 0 && lPos.x + CameraRepositionOffset < 1
			&& lPos.y - CameraRepositionOffset > 0 && lPos.y + CameraRepositionOffset < 1)
			return true;
		return false;
	}

	protected override void Init()
	{
		base.Init();
		bool lOk = false;
		// Each pass moves the paint camera by its negated forward z until both the exit and the
		// spawn point lie inside the inset viewport; with forward (0,0,1), z=-10 becomes -11. The
		// loop is skipped when there is no exit.
		while (!lOk && exit)
		{
			Vector2 lPos = PaintCamera.WorldToViewportPoint(exit.transform.position);

			if (lPos.x - CameraRepositionOffset > 0 && lPos.x + CameraRepositionOffset < 1
				&& lPos.y - CameraRepositionOffset > 0 && lPos.y + CameraRepositionOffset < 1)
			{
				lPos = PaintCamera.WorldToViewportPoint(SpawnPoint.transform.position);
				if (lPos.x - CameraRepositionOffset > 0 && lPos.x + CameraRepositionOffset < 1
					&& lPos.y - CameraRepositionOffset > 0 && lPos.y + CameraRepositionOffset < 1)
					lOk = true;
			}

			if (!lOk)
				PaintCamera.transform.position = new Vector3(PaintCamera.transform.position.x,
					PaintCamera.transform.position.y, PaintCamera.transform.position.z + -PaintCamera.transform.forward.z);
		}
		CameraLowerPosition = transform.TransformPoint(Vector3.up * _CameraLowerPosition).y;
		CameraRightPosition = transform.TransformPoint(Vector3.right * _CameraRightPosition).x;
        MagieHeroLowerPosition = transform.TransformPoint(Vector3.up * _MagieHeroLowerPosition).y;
		// Prevents a duplicate entry when GetCurrent runs Init a second time.
		if (!All.Contains(this))
			All.Add(this);

		// RespawnName is cleared only after activation, so that ActivateBoard can still match it
		// and restore RespawnCamPos.
		if (Current == null && ((RespawnName == string.Empty && DefaultBoard) || RespawnName == name))
		{
			ActivateBoard(true);
			RespawnName = string.Empty;
		}
	}

	public void AttachInitAnimation()
	{
		if (cameraPlayAnimationBeforeActivateBoard)
		{
			Animator lAnimatorCamera = MagiManageCamera.Single.GetMainCamera().GetComponent<Animator>();
			if (lAnimatorCamera != null)
			{
				if (_coroutineAnimationIntro != null)
				{
					StopCoroutine(_coroutineAnimationIntro);
				}
				// The wait equals the length of the clip currently playing on the main camera
				// animator's first layer; an intro that is still running is stopped first.
				_coroutineAnimationIntro = StartCoroutine(DelayBoardActivation(lAnimatorCamera.GetCurrentAnimatorClipInfo(0)[0].clip.length, lAnimatorCamera));
			}
		}
	}

	void OnDisable()
	{
		All.Remove(this);
	}

	/// <summary>
	/// Blocks hero input and the painter UI for the wait, then restores them; playAnimationOnlyOnce
	/// clears the flag so later activations skip the intro.
	/// </summary>
	System.Collections.IEnumerator DelayBoardActivation(float waiting, Animator animatorCamera)
	{
		animatorCamera.enabled = true;
		MagiHero.Single.InputsActive = false;
		if (MagiPainter2.Single != null)
			MagiPainter2.Single.DisableUI();

		yield return new WaitForSeconds(waiting);

		if (MagiPainter2.Single != null)
			MagiPainter2.Single.EnableUI();
		MagiHero.Single.InputsActive = true;
		animatorCamera.enabled = false;
		if (playAnimationOnlyOnce)
		{
			cameraPlayAnimationBeforeActivateBoard = false;
		}
	}
	
	public void ActivateBoard(bool a_enableTp)
	{
		Debug.Log("Switching to board " + name, this);
		// The previous board is disabled before Current is reassigned, because DisableBoard sets
		// Current to null.
		MagiBoard lPrevious = Current;

		//changing current board if not already current
		if (lPrevious != null && lPrevious != this)
			lPrevious.DisableBoard();
		
		Current = this;

		if (MagiHero.Single != null)
		{
			// The first activation always places the hero, while later ones place it only when
			// both the caller and the board allow it; a spawn with lookRight false calls Flip.
			if (lPrevious == null || (a_enableTp && TeleportHeroOnActivation))
			{
				if(SpawnPoint != null)
				{
					MagiHero.Single.transform.position = SpawnPoint.transform.position;
					if(!SpawnPoint.lookRight)
						MagiHero.Single.Flip();
				}
			}
		}

		MagiPainter2 lPainter = MagiPainter2.Single;

		//Camera position
		Camera lManageCamera = MagiManageCamera.Single.GetMainCamera();

		if (lManageCamera != null)
		{
			//Position camera at last checkpoint
			if (RespawnName != string.Empty && RespawnName == name)
			{
				lManageCamera.transform.position = RespawnCamPos;
			}

			//if has a camera use it
			if (PaintCamera != null)
			{
				MagiCamera lMagiCamera = lManageCamera.GetComponent<MagiCamera>();
				//Replace camera if first in game (so doesnt work on back level activation)
				if (lMagiCamera == null || (lPrevious == null && RespawnName == string.Empty))
				{
					lManageCamera.transform.position = PaintCamera.transform.position;
				}
				//blend to new position if already past first
				else if (lPainter == null)
				{
					lMagiCamera.BlendTo(PaintCamera);
				}
			}
		}

		if (lPainter != null)
		{
			lPainter.ResetPaintLevel(Powers);
			lPainter.EnterPaintMode(PaintCamera);
		}

		if (noGoBackWall != null)
			noGoBackWall.SetActive(true);

		// Auto-scroll boards leave paint mode right after entering it.
		if(isAutoScroll && lPainter != null)
			lPainter.ExitPaintMode();
		AttachInitAnimation();
	}

	public void DisableBoard()
	{
		MagiPowerZone.DeleteAllPowerZone();
		if (Current != this)
		{
			Debug.LogError(string.Format("Disabling board {0} that is not current", name));
		}
		// Current is cleared even when this board was not current, after logging an error.
		Current = null;

		if (noGoBackWall != null)
			noGoBackWall.SetActive(false);
	}

	void OnDrawGizmos()
	{
		// Draws the paint camera frame, a line at 90% of its height and, in red, the hero death
		// line, the camera lower limit and, when locked, the camera right limit.
		if (PaintCamera != null)
		{
			//DRAW BORDERS
			float lPrevZ = -PaintCamera.transform.position.z;

			Vector3 lUL = PaintCamera.ViewportToWorldPoint(new Vector3(0f, 1f, lPrevZ));
			Vector3 lUR = PaintCamera.ViewportToWorldPoint(new Vector3(1f, 1f, lPrevZ));
			Vector3 lDL = PaintCamera.ViewportToWorldPoint(new Vector3(0f, 0f, lPrevZ));
			Vector3 lDR = PaintCamera.ViewportToWorldPoint(new Vector3(1f, 0f, lPrevZ));

			Gizmos.DrawLine(lUL, lUR);
			Gizmos.DrawLine(lUR, lDR);
			Gizmos.DrawLine(lDR, lDL);
			Gizmos.DrawLine(lDL, lUL);

			Vector3 lULx = PaintCamera.ViewportToWorldPoint(new Vector3(0f, 0.9f, lPrevZ));
			Vector3 lURx = PaintCamera.ViewportToWorldPoint(new Vector3(1f, 0.9f, lPrevZ));
			Gizmos.DrawLine(lULx, lURx);

			Gizmos.color = Color.red;
			Vector3 l1st = new Vector3(lUL.x, transform.TransformPoint(Vector3.up * _MagieHeroLowerPosition).y, lUL.z);
			Vector3 l2nd = new Vector3(lUR.x, transform.TransformPoint(Vector3.up * _MagieHeroLowerPosition).y, lUR.z);
			Gizmos.DrawLine(l1st, l2nd);

			Vector3 l1stp = new Vector3(lUL.x, transform.TransformPoint(Vector3.up * _CameraLowerPosition).y, lUL.z);
			Vector3 l2ndp = new Vector3(lUR.x, transform.TransformPoint(Vector3.up * _CameraLowerPosition).y, lUL.z);
			Gizmos.DrawLine(l1stp, l2ndp);

			Vector3 lTLp = new Vector3(transform.TransformPoint(Vector3.right * _CameraRightPosition).x, lUR.y, lUR.z);
			Vector3 lTRp = new Vector3(transform.TransformPoint(Vector3.right * _CameraRightPosition).x, lDR.y, lDR.z);
			if (lockCameraRight)
				Gizmos.DrawLine(lTLp, lTRp);
		}
	}
}
