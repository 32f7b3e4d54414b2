/*
 * Shows a translucent overlay over a selected sprite and lets the mouse drag the object this
 * component sits on. Init must run before any mouse event, because OnMouseDown reads the overlay.
 * OnMouseDown stores the grab offset that OnMouseDrag subtracts. Update re-centers the overlay on
 * the selected sprite every frame.
 */
using UnityEngine;

public class DragComponent : MonoBehaviour
{
    private const float z = -660f;
    private Vector3 mOffset = new Vector3(0, 0, 0);
    Sprite mSprite;
    Sprite mSelectedSprite;

    public DragComponent()
    {

    }

    public void Init(Sprite selectedSprite)
    {
        mSelectedSprite = selectedSprite;

        if (mSprite == null)
        {
            // Created once; later Init calls reuse and resize the same overlay.
            mSprite = SpriteSet.InstanciateSprite("filter_pause");
        }

        mSprite.SetSizeXY(selectedSprite.width, selectedSprite.height);
        mSprite.SetCenterPosition(selectedSprite.GetCenterPosition());
        mSprite.SetZ(z);
        mSprite.hidden = false;
        mSprite.SetDrawLayer(0);
        mSprite.SetColor(new Color(1.0f, 1.0f, 1.0f, 92F / 255F));
    }

    public void HideSelectionBox()
    {
        mSprite.hidden = true;
    }

    public void ShowSelectionBox()
    {
        mSprite.hidden = false;
    }

    public void DestroyComponent()
    {
        GameObject.Destroy(this);
        if (mSprite != null)
        {
            mSprite.FreeSprite();
        }
        mSprite = null;
    }

    public void OnMouseDown()
    {
        // Offset in y-down space with x negated: center (500,300) and mouse (510,478) give
        // (-10,10), then (10,10); dragging from there yields (510,-290)-(10,10)=(500,-300), so the
        // object does not jump.
        mOffset = mSprite.GetCenterPosition() - new Vector2(Input.mousePosition.x, 768 - Input.mousePosition.y);
        mOffset.x = -mOffset.x;
        DecorHandler dh = GetComponent<DecorHandler>();
        if (dh != null)
        {
            dh.StoreUndoPos();
        }
    }

    void OnMouseDrag()
    {
        // mOffset came from a Vector2, so its z is zero and the object keeps its own depth.
        gameObject.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y - 768, gameObject.transform.position.z) - mOffset;
        if (mSprite != null)
        {
            mSprite.SetCenterPosition(Input.mousePosition.x, -(Input.mousePosition.y - 768));
            mSprite.SetZ(z);
        }
    }

    void Update()
    {
        if (mSprite != null && mSelectedSprite != null)
        {
            mSprite.SetCenterPosition(mSelectedSprite.GetCenterPosition());
            mSprite.SetZ(z);
        }
    }
}
