using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class MenuScroll : MonoBehaviour
{
	/// <summary>
	/// The items container.
	/// </summary>
	public RectTransform itemsContainer;

	/// <summary>
	/// The child items.
	/// </summary>
	public List<Transform> myChild;

	/// <summary>
	/// Attuale index
	/// </summary>
	public int currentPage;

	/// <summary>
	/// Prossimo index
	/// </summary>
	private int nextPage;

	/// <summary>
	/// The ToggleGroup of dots.
	/// </summary>
	public ToggleGroup tglGroup;

	/// <summary>
	/// The dot toggle list.
	/// </summary>
	public List<Toggle> myDotToggle;

	/// <summary>
	/// Il setup di larghezza della pagina.
	/// </summary>
	private float screenWidth;

	/// <summary>
	/// The position0.
	/// </summary>
	private Vector2 pos0;

	/// <summary>
	/// The rectangule0.
	/// </summary>
	private Vector2 myRect0;

	/// <summary>
	/// Se puo' scrollare
	/// </summary>
	public bool isScrollable = true;
	
	/// <summary>
	/// Check BUG
	/// </summary>
	public bool isScrolling;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		myChild = new List<Transform>();

		foreach (Transform child in itemsContainer.transform)
			myChild.Add(child);

		if (tglGroup != null)
		{
			myDotToggle = new List<Toggle>();

			foreach (Transform child in tglGroup.gameObject.transform) 
				myDotToggle.Add(child.GetComponent<Toggle>());
		}

		// Fixed page width in canvas units, independent of Screen.width. Page n sits at
		// offsetMin.x = -1920 * n.
		screenWidth = 1920f;
	}

	void OnEnable()
	{
		// Snap straight to the current page on enable, with no easing.
		itemsContainer.offsetMin = new Vector2 (-(screenWidth * currentPage), itemsContainer.anchoredPosition.y);
	}

	void Update()
	{
		if (!isScrollable)
		{
			return;
		}

		// On a device, touches arrive as mouse button 0; the editor reads the mouse directly.
		if (Input.touchCount > 0 || Application.isEditor)
		{
			if (Input.GetMouseButtonDown(0))
			{
				pos0 = Input.mousePosition;
				myRect0 = itemsContainer.offsetMin;
				nextPage = currentPage;
			}

			if (Input.GetMouseButtonUp(0))
			{
				pos0 = Vector3.zero;
				currentPage = nextPage;
			}
			else if (Input.GetMouseButton(0))
			{

				if(RectTransformUtility.RectangleContainsScreenPoint(itemsContainer, new Vector2(Input.mousePosition.x, Input.mousePosition.y)))
				{
					// Positive when dragging left, towards the next page. Drags past the first or
					// last page are ignored.
					var perc = (pos0.x - Input.mousePosition.x);
					if (currentPage == myChild.Count - 1 && perc > 0)
						return;
					
					if (currentPage == 0 && perc < 0)
						return;

					// Ignore movement under 1% of the screen width.
					if (Mathf.Abs(perc) > Screen.width * 0.01f)
					{
						itemsContainer.offsetMin = myRect0 - new Vector2(perc, 0);
					}

					// A drag over a sixth of the screen turns the page, e.g. 320 px on a 1920 px
					// screen. It takes effect only on release.
					nextPage = currentPage + (perc > Screen.width/6f ? 1 : perc < -Screen.width/6f ? -1 : 0);

					if (nextPage > myChild.Count - 1)
						nextPage = myChild.Count - 1;

					if (nextPage < 0)
						nextPage = 0;
				}
			}
		}

		if (Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			if (currentPage > myChild.Count)
				return;
			
			// Each frame closes about Time.deltaTime * 10 of the remaining gap to the page.
			itemsContainer.offsetMin = Vector2.Lerp(itemsContainer.offsetMin, new Vector2 (-(screenWidth * currentPage), itemsContainer.anchoredPosition.y), Time.deltaTime * 10);
		}

		if (tglGroup != null && tglGroup.gameObject.activeSelf)
		{
			tglGroup.SetAllTogglesOff();
			// Needs one dot per page, in page order.
			myDotToggle[currentPage].isOn = true;
		}
	}
}
