/*
 * Copies a RageSpline's point positions and in/out control positions as 2D points, dropping z, and
 * records their bounding rectangle. Callers can then move or scale the copy. Both Center and Scale
 * shift the rectangle and every stored point together, so the points keep their place relative to
 * the rectangle. The source spline is left untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class RageSplinePreviewData
{
	private Rect _boundary;
	private readonly List<RageSplinePreviewPointData> _points;

	public RageSplinePreviewData( RageSpline spline )
	{
		_points = new List<RageSplinePreviewPointData>();

		for ( int i = 0; i <= spline.GetPointCount() - 1; i++ )
		{
			Vector3 pointPosition = spline.GetPosition( i );
			if ( i == 0 )
			{
				// The first point seeds a zero-size rectangle that later points widen. A spline
				// with no points leaves the boundary as a default Rect.
				_boundary = new Rect( pointPosition.x, pointPosition.y, 0, 0 );
			}
			else
			{
				if ( _boundary.xMin > pointPosition.x ) _boundary.xMin = pointPosition.x;
				if ( _boundary.xMax < pointPosition.x ) _boundary.xMax = pointPosition.x;
				if ( _boundary.yMin > pointPosition.y ) _boundary.yMin = pointPosition.y;
				if ( _boundary.yMax < pointPosition.y ) _boundary.yMax = pointPosition.y;
			}
			_points.Add( new RageSplinePreviewPointData
			{
				Position = pointPosition,
				StartTangent = spline.GetInControlPosition( i ),
				EndTangent = spline.GetOutControlPosition( i )
			} );
		}
	}

	public Rect Boundary
	{
		get
		{
			return _boundary;
		}
	}

	public Vector2 Center
	{
		get
		{
			return _boundary.center;
		}
		set
		{
			if ( _boundary.center.Equals( value ) ) return;

			// Every point and tangent moves by the same offset, so moving the center from (5,5) to
			// (2,1) subtracts (3,4) from each.
			Vector2 diff = _boundary.center - value;
			_boundary.center = value;
			foreach ( var point in _points )
			{
				point.Position -= diff;
				point.StartTangent -= diff;
				point.EndTangent -= diff;
			}
		}
	}

	public void Scale( float amount )
	{
		// Scales about the rectangle's center. The center is restored because changing width and
		// height moves it. With amount 2, a point 1 unit right of center ends up 2 units right.
		if ( Mathf.Approximately( amount, 1 ) ) return;
		var center = _boundary.center;
		_boundary.height *= amount;
		_boundary.width *= amount;
		_boundary.center = center;
		foreach ( var point in _points )
		{
			point.Position = ( point.Position - center ) * amount + center;
			point.StartTangent = ( point.StartTangent - center ) * amount + center;
			point.EndTangent = ( point.EndTangent - center ) * amount + center;
		}
	}

	public void Draw( Rect drawArea, bool fastPreview )
	{
	}

	private Vector2 FlipY( Vector2 pointPositon, Rect drawArea )
	{
		//flip the Y coordinates because the spline expects them in the opposite direction
		float height = pointPositon.y - drawArea.yMin;
		// Mirrors y within drawArea, so with yMin 0 and yMax 100, a y of 30 becomes 70.
		height = drawArea.yMax - height;
		pointPositon.y = height;
		return pointPositon;
	}
}

public class RageSplinePreviewPointData
{
	public Vector2 Position;
	public Vector2 StartTangent;
	public Vector2 EndTangent;
}
