/*
 * Defines two rectangle value types, one with int and one with float edges, that share one set of
 * operations: equality by all four fields, componentwise + and -, in-place resizing and moving,
 * intersection with & and bounding union with |. Right and bottom are exclusive, as PtInRect
 * shows. Because these are structs, the mutating methods change only the variable they are called
 * on, so a rect must be passed by ref to be filled in.
 */
using System;

public struct ARectI
{
	public Int32 left;
	public Int32 top;
	public Int32 right;
	public Int32 bottom;

	public ARectI(Int32 _left, Int32 _top, Int32 _right, Int32 _bottom)
	{
		this.left = _left;
		this.top = _top;
		this.right = _right;
		this.bottom = _bottom;
	}

	public ARectI(ARectI rc)
	{
		this.left = rc.left;
		this.top = rc.top;
		this.right = rc.right;
		this.bottom = rc.bottom;
	}

	public override Boolean Equals(Object obj)
	{
		if (obj is ARectI) return this == ((ARectI)obj);
		return false;
	}

	/// <summary>
	/// XOR of the fields keeps equal rects on equal hashes, but different rects collide easily:
	/// (1,2,3,4) and (4,3,2,1) both give 4.
	/// </summary>
	public override Int32 GetHashCode()
	{
		return this.left ^ this.top ^ this.right ^ this.bottom;
	}

	public static Boolean operator !=(ARectI rc1, ARectI rc2)
	{
		return rc1.left != rc2.left || rc1.top != rc2.top ||
			   rc1.right != rc2.right || rc1.bottom != rc2.bottom;
	}

	public static Boolean operator ==(ARectI rc1, ARectI rc2)
	{
		return rc1.left == rc2.left && rc1.top == rc2.top &&
			   rc1.right == rc2.right && rc1.bottom == rc2.bottom;
	}

	/// <summary>
	/// Adds each edge separately, e.g. (0,0,10,10) + (1,2,1,2) gives (1,2,11,12), which moves the
	/// rect by (1,2).
	/// </summary>
	public static ARectI operator +(ARectI rc1, ARectI rc2)
	{
		return new ARectI(rc1.left + rc2.left, rc1.top + rc2.top,
						 rc1.right + rc2.right, rc1.bottom + rc2.bottom);
	}

	public static ARectI operator -(ARectI rc1, ARectI rc2)
	{
		return new ARectI(rc1.left - rc2.left, rc1.top - rc2.top,
						 rc1.right - rc2.right, rc1.bottom - rc2.bottom);
	}

	/// <summary>
	/// No ordering of edges is enforced, so (5,0,3,4) has Width -2.
	/// </summary>
	public Int32 Width() { return this.right - this.left; }
	public Int32 Height() { return this.bottom - this.top; }
	public void SetRect(Int32 _left, Int32 _top, Int32 _right, Int32 _bottom)
	{
		this.left = _left;
		this.top = _top;
		this.right = _right;
		this.bottom = _bottom;
	}

	public Boolean PtInRect(Int32 x, Int32 y)
	{
		// Half-open test: (0,0,10,10) contains (0,0) and (9,9) but not (10,10).
		return x >= this.left && x < this.right && y >= this.top && y < this.bottom;
	}

	public Boolean IsRectNull()
	{
		return this.left == 0 && this.top == 0 && this.right == 0 && this.bottom == 0;
	}

	/// <summary>
	/// Only a zero Width or Height counts as empty, so an inverted rect like (5,0,3,4) is not
	/// empty. IsRectNull is stricter: (5,5,5,9) is empty but not null.
	/// </summary>
	public Boolean IsEmpty() { return this.Width() == 0 || this.Height() == 0; }

	public void Clear()
	{
		this.left = this.top = this.right = this.bottom = 0;
	}

	public void Deflate(Int32 x, Int32 y)
	{
		this.left += x;
		this.top += y;
		this.right -= x;
		this.bottom -= y;
	}

	/// <summary>
	/// The fields of rc act as four margins, not as a rectangle: (0,0,100,50) deflated by
	/// (10,5,20,5) becomes (10,5,80,45).
	/// </summary>
	public void Deflate(ARectI rc)
	{
		this.left += rc.left;
		this.top += rc.top;
		this.right -= rc.right;
		this.bottom -= rc.bottom;
	}

	public void Deflate(Int32 l, Int32 t, Int32 r, Int32 b)
	{
		this.left += l;
		this.top += t;
		this.right -= r;
		this.bottom -= b;
	}

	public void Inflate(Int32 x, Int32 y)
	{
		this.left -= x;
		this.top -= y;
		this.right += x;
		this.bottom += y;
	}

	/// <summary>
	/// The reverse of Deflate(ARectI): each field of rc pushes its own side outward.
	/// </summary>
	public void Inflate(ARectI rc)
	{
		this.left -= rc.left;
		this.top -= rc.top;
		this.right += rc.right;
		this.bottom += rc.bottom;
	}

	public void Inflate(Int32 l, Int32 t, Int32 r, Int32 b)
	{
		this.left -= l;
		this.top -= t;
		this.right += r;
		this.bottom += b;
	}

	public void Offset(Int32 x, Int32 y)
	{
		this.left += x;
		this.top += y;
		this.right += x;
		this.bottom += y;
	}

	public static ARectI operator &(ARectI rc1, ARectI rc2)
	{
		// Empty inputs or no overlap give (0,0,0,0). Rects that only touch also count as disjoint,
		// since (0,0,10,10) & (10,0,20,10) fails the >= test.
		if (rc1.IsEmpty() || rc2.IsEmpty()) return new ARectI(0, 0, 0, 0);

		if (rc1.left >= rc2.right || rc2.left >= rc1.right) return new ARectI(0, 0, 0, 0);

		if (rc1.top >= rc2.bottom || rc2.top >= rc1.bottom) return new ARectI(0, 0, 0, 0);

		// Otherwise the larger left/top and the smaller right/bottom win: (0,0,10,10) &
		// (5,5,20,20) gives (5,5,10,10).
		return new ARectI(rc1.left > rc2.left ? rc1.left : rc2.left, rc1.top > rc2.top ? rc1.top : rc2.top,
						 rc1.right < rc2.right ? rc1.right : rc2.right, rc1.bottom < rc2.bottom ? rc1.bottom : rc2.bottom);
	}

	public static ARectI operator |(ARectI rc1, ARectI rc2)
	{
		// An empty operand is ignored rather than stretched into the bounds, so (0,0,0,0) |
		// (5,5,8,8) gives (5,5,8,8), not (0,0,8,8).
		if (rc1.IsEmpty()) return rc2;
		if (rc2.IsEmpty()) return rc1;

		// The result is the bounding box, which may cover area in neither input: (0,0,2,2) |
		// (5,5,8,8) gives (0,0,8,8).
		return new ARectI(rc1.left < rc2.left ? rc1.left : rc2.left, rc1.top < rc2.top ? rc1.top : rc2.top,
						  rc1.right > rc2.right ? rc1.right : rc2.right, rc1.bottom > rc2.bottom ? rc1.bottom : rc2.bottom);
	}
}

/// <summary>
/// Mirrors ARectI with float edges; all comparisons, including IsEmpty and ==, are exact with no
/// tolerance.
/// </summary>
public struct ARectF
{
	public float left;
	public float top;
	public float right;
	public float bottom;

	public ARectF(float _left, float _top, float _right, float _bottom)
	{
		this.left = _left;
		this.top = _top;
		this.right = _right;
		this.bottom = _bottom;
	}

	public ARectF(ARectF rc)
	{
		this.left = rc.left;
		this.top = rc.top;
		this.right = rc.right;
		this.bottom = rc.bottom;
	}

	public override Boolean Equals(Object obj)
	{
		if (obj is ARectF) return this == ((ARectF)obj);
		return false;
	}

	public override Int32 GetHashCode()
	{
		// Each edge is truncated toward zero before the XOR, so (0.2,0,1.9,1) and (0.7,0,1.1,1)
		// both hash to 0; equal rects still hash equally.
		return (Int32)this.left ^ (Int32)this.top ^ (Int32)this.right ^ (Int32)this.bottom;
	}

	public static Boolean operator !=(ARectF rc1, ARectF rc2)
	{
		return rc1.left != rc2.left || rc1.top != rc2.top ||
			   rc1.right != rc2.right || rc1.bottom != rc2.bottom;
	}

	public static Boolean operator ==(ARectF rc1, ARectF rc2)
	{
		return rc1.left == rc2.left && rc1.top == rc2.top &&
			   rc1.right == rc2.right && rc1.bottom == rc2.bottom;
	}

	public static ARectF operator +(ARectF rc1, ARectF rc2)
	{
		return new ARectF(rc1.left + rc2.left, rc1.top + rc2.top,
						 rc1.right + rc2.right, rc1.bottom + rc2.bottom);
	}

	public static ARectF operator -(ARectF rc1, ARectF rc2)
	{
		return new ARectF(rc1.left - rc2.left, rc1.top - rc2.top,
						 rc1.right - rc2.right, rc1.bottom - rc2.bottom);
	}

	public float Width() { return this.right - this.left; }
	public float Height() { return this.bottom - this.top; }
	public void SetRect(float _left, float _top, float _right, float _bottom)
	{
		this.left = _left;
		this.top = _top;
		this.right = _right;
		this.bottom = _bottom;
	}

	public Boolean PtInRect(float x, float y)
	{
		return x >= this.left && x < this.right && y >= this.top && y < this.bottom;
	}

	public Boolean IsRectNull()
	{
		return this.left == 0 && this.top == 0 && this.right == 0 && this.bottom == 0;
	}

	public Boolean IsEmpty() { return this.Width() == 0 || this.Height() == 0; }

	public void Clear()
	{
		this.left = this.top = this.right = this.bottom = 0;
	}

	public void Deflate(float x, float y)
	{
		this.left += x;
		this.top += y;
		this.right -= x;
		this.bottom -= y;
	}

	public void Deflate(ARectF rc)
	{
		this.left += rc.left;
		this.top += rc.top;
		this.right -= rc.right;
		this.bottom -= rc.bottom;
	}

	public void Deflate(float l, float t, float r, float b)
	{
		this.left += l;
		this.top += t;
		this.right -= r;
		this.bottom -= b;
	}

	public void Inflate(float x, float y)
	{
		this.left -= x;
		this.top -= y;
		this.right += x;
		this.bottom += y;
	}

	public void Inflate(ARectF rc)
	{
		this.left -= rc.left;
		this.top -= rc.top;
		this.right += rc.right;
		this.bottom += rc.bottom;
	}

	public void Inflate(float l, float t, float r, float b)
	{
		this.left -= l;
		this.top -= t;
		this.right += r;
		this.bottom += b;
	}

	public void Offset(float x, float y)
	{
		this.left += x;
		this.top += y;
		this.right += x;
		this.bottom += y;
	}

	public static ARectF operator &(ARectF rc1, ARectF rc2)
	{
		// Uses the same empty and overlap rules as ARectI, so a width of 0.0001 does not count as
		// empty.
		if (rc1.IsEmpty() || rc2.IsEmpty()) return new ARectF(0, 0, 0, 0);

		if (rc1.left >= rc2.right || rc2.left >= rc1.right) return new ARectF(0, 0, 0, 0);

		if (rc1.top >= rc2.bottom || rc2.top >= rc1.bottom) return new ARectF(0, 0, 0, 0);

		return new ARectF(rc1.left > rc2.left ? rc1.left : rc2.left, rc1.top > rc2.top ? rc1.top : rc2.top,
						 rc1.right < rc2.right ? rc1.right : rc2.right, rc1.bottom < rc2.bottom ? rc1.bottom : rc2.bottom);
	}

	public static ARectF operator |(ARectF rc1, ARectF rc2)
	{
		if (rc1.IsEmpty()) return rc2;
		if (rc2.IsEmpty()) return rc1;

		return new ARectF(rc1.left < rc2.left ? rc1.left : rc2.left, rc1.top < rc2.top ? rc1.top : rc2.top,
						  rc1.right > rc2.right ? rc1.right : rc2.right, rc1.bottom > rc2.bottom ? rc1.bottom : rc2.bottom);
	}
}
