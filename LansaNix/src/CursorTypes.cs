/*
 * Mouse cursor shapes, numbered from 0 in declaration order. ViewListenerBase casts the native int
 * straight to this enum, so 2 arrives as CT_TypeHand and 43 as CT_TypeCustom. Inserting or
 * reordering members changes which native value maps to which shape.
 */
namespace LansaNix {
/// <summary>
/// Cursor types
/// </summary>
public enum CursorTypes {
  CT_TypePointer,
  CT_TypeCross,
  CT_TypeHand,
  CT_TypeIBeam,
  CT_TypeWait,
  CT_TypeHelp,
  CT_TypeEastResize,
  CT_TypeNorthResize,
  CT_TypeNorthEastResize,
  CT_TypeNorthWestResize,
  CT_TypeSouthResize,
  CT_TypeSouthEastResize,
  CT_TypeSouthWestResize,
  CT_TypeWestResize,
  CT_TypeNorthSouthResize,
  CT_TypeEastWestResize,
  CT_TypeNorthEastSouthWestResize,
  CT_TypeNorthWestSouthEastResize,
  CT_TypeColumnResize,
  CT_TypeRowResize,
  CT_TypeMiddlePanning,
  CT_TypeEastPanning,
  CT_TypeNorthPanning,
  CT_TypeNorthEastPanning,
  CT_TypeNorthWestPanning,
  CT_TypeSouthPanning,
  CT_TypeSouthEastPanning,
  CT_TypeSouthWestPanning,
  CT_TypeWestPanning,
  CT_TypeMove,
  CT_TypeVerticalText,
  CT_TypeCell,
  CT_TypeContextMenu,
  CT_TypeAlias,
  CT_TypeProgress,
  CT_TypeNoDrop,
  CT_TypeCopy,
  CT_TypeNone,
  CT_TypeNotAllowed,
  CT_TypeZoomIn,
  CT_TypeZoomOut,
  CT_TypeGrab,
  CT_TypeGrabbing,
  CT_TypeCustom
}

}
