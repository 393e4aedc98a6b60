using UnityEngine;

/// <summary>
/// Pillar made of a top sprite, a column of tile sprites under it and optional spikes. It moves
/// back and forth between start and end forever.
/// </summary>
public class MagiPillars : MagiMono
{
	[Header("Structure")]
	[SerializeField] private GameObject top;
	[SerializeField] private float offsetColl = 0f;
	[SerializeField] private Sprite tile;
	[SerializeField] private float offsetTop = 0f;
	[SerializeField] private float offsetTiles = 0f;
	[SerializeField] private int iterations = 1;

	[SerializeField] private Vector3 start;
	[SerializeField] private Vector3 end;
	[SerializeField] private bool startFromEnd = false;
	[Range(0f, 1f)]
	[SerializeField] private float startAt = 0f;
	private float currentAt;
	[SerializeField] private bool orient = false;

	[Header("Movement")]
	[SerializeField] private float time = 2f;
	[SerializeField] private AnimationCurve curve = AnimationCurve.Linear(0,0,1,1);

	[Header("Spikes")]
	[SerializeField] private GameObject spikesPrefabTop;
	[SerializeField] private bool onTop = false;
	[SerializeField] private float offsetSpikeTop = 0;
	[SerializeField] private GameObject spikesPrefabBottom;
	[SerializeField] private bool onBottom = false;
	[SerializeField] private float offsetSpikeBottom = 0;

	private GameObject[] tiles;
	private GameObject topSpike;
	private GameObject bottomSpike;
	private BoxCollider2D coll;

    private bool goStart;
	private float currentTime;

    protected override void Init()
    {
        base.Init();

		if (coll == null)
		{
			coll = gameObject.AddComponent<BoxCollider2D>();
		}

		Vector2 collSize = new Vector2(top.GetComponent<SpriteRenderer>().sprite.bounds.size.x, top.GetComponent<SpriteRenderer>().sprite.bounds.size.y + offsetColl);
		// The collider centre starts above the pivot by half the top sprite plus offsetColl. It
		// is moved down once the tiles have added height.
		Vector2 collOffset = new Vector2(0,  (collSize.y / 2f) + (offsetColl / 2f));
		
		// Tiles from an earlier Init are removed and built again from iterations
		if (tiles != null)
		{
			for (int i = 0; i < tiles.Length; i++)
			{
				Destroy(tiles[i]);
			}
			tiles = null;
		}

		if (tiles == null && iterations > 0 && top)
		{
			tiles = new GameObject[iterations];

			for (int i = 0; i < tiles.Length; i++) {
				tiles[i] = new GameObject("Tile_" + i);
				tiles[i].transform.SetParent(transform);
				tiles[i].transform.localScale = new Vector3(1, 1);
				Sprite sprTile = tile;
				SpriteRenderer spr2D = tiles[i].AddComponent<SpriteRenderer>();
				spr2D.sprite = sprTile;
				collSize.y += sprTile.bounds.size.y;

				// Set position

				if (i == 0)
				{
					// The tile height added above is taken back, so the collider grows by the gap
					// to the tile and not by the sprite. The gap is divided by lossyScale.y
					// because the collider is sized in local units while positions are in world
					// units. For example, offsetTop 1 at scale 2 adds 0.5.
					collSize.y += (offsetTop / transform.lossyScale.y) - sprTile.bounds.size.y;
					tiles[i].transform.position = new Vector3(
					top.transform.position.x,
					top.transform.position.y - offsetTop,
					top.transform.position.z);
				}
				else
				{
					
					collSize.y += (offsetTiles / transform.lossyScale.y) - sprTile.bounds.size.y;
					tiles[i].transform.position = new Vector3(
					top.transform.position.x,
					tiles[i-1].transform.position.y - offsetTiles,
					top.transform.position.z);
				}
			}

			// Shifting down by half the whole height keeps the collider's top edge offsetColl above
			// the top of the centre-pivoted top sprite, and puts its bottom half a top sprite below
			// the last tile's pivot.
			collOffset.y -= collSize.y / 2f;
		}

		// Set the collider size and offset so that it's always aligned with visual
		coll.size = collSize;
		coll.offset = collOffset;

		if (onTop && spikesPrefabTop)
		{
			if (!topSpike)
			{
				topSpike = Instantiate(spikesPrefabTop);
				topSpike.name = "Spikes_Top";
				topSpike.transform.SetParent(transform);
			}

			topSpike.transform.position = new Vector3(
				top.transform.position.x,
				top.transform.position.y + offsetSpikeTop,
				top.transform.position.z);
		}

		if (onBottom && spikesPrefabBottom)
		{
			if (!bottomSpike)
			{
				bottomSpike = Instantiate(spikesPrefabBottom);
				bottomSpike.name = "Spikes_Bottom";
				bottomSpike.transform.SetParent(transform);
			}

			// The array is only created when iterations > 0, so here it is never empty. Bottom
			// spikes hang offsetSpikeBottom below the last tile.
			if (tiles != null)
			{
				if (tiles.Length > 0)
				{
					bottomSpike.transform.position = new Vector3(
					top.transform.position.x,
					tiles[tiles.Length - 1].transform.position.y - offsetSpikeBottom,
					top.transform.position.z);
				}
			}
			else
			{
				bottomSpike.transform.position = new Vector3(
					top.transform.position.x,
					top.transform.position.y - offsetSpikeBottom,
					top.transform.position.z);
			}
		}
    }

    protected override void Setup()
	{
		base.Setup();

		goStart = startFromEnd;

		if (orient)
		{
			Vector3 dir = new Vector3(
				end.x - start.x,
				end.y - start.y
			);

			// Turns the pillar's up axis to point back along the path, from end to start.
			transform.Rotate(new Vector3(0, 0,  Vector3.SignedAngle(transform.up, dir, Vector3.forward) + 180));
		}

        transform.position = Vector3.Lerp(start, end, startAt);
		currentAt = startAt;
		currentTime = startAt * time;
    }

	private void Update()
	{
		// Clamp01 makes currentAt exactly 1 when a leg ends. The direction then flips and the leg
		// timer restarts. With time 2, each leg lasts 2 seconds.
		if (currentAt == 1)
		{
			goStart = !goStart;
			currentAt = 0;
			currentTime = 0;
		}

		currentAt = Mathf.Clamp01(currentTime / time);
		transform.position = Vector3.Lerp(goStart ? end : start, goStart ? start : end, curve.Evaluate(currentAt));
		// Time is advanced after placing, so the first frame of each leg sits on its starting
		// point.
		currentTime += Time.deltaTime;
	}

	private void OnDrawGizmos()
	{
	}
}
