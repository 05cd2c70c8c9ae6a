/*
 * Text input control kinds; ViewListenerBase casts native ints to this enum by position, and
 * TICT_Count equals 17, the number of kinds before it.
 */
namespace LansaNix {
public enum TextInputControlType {
  TICT_None,
  TICT_Text,
  TICT_Password,
  TICT_Search,
  TICT_Email,
  TICT_Number,
  TICT_Telephone,
  TICT_Url,
  TICT_Date,
  TICT_Date_time,
  TICT_Date_time_local,
  TICT_Month,
  TICT_Time,
  TICT_Week,
  TICT_Text_area,
  TICT_Content_editable,
  TICT_Date_time_field,
  TICT_Count
}

}
