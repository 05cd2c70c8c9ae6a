// Stand-in for Vectrosity's Joins: how the segments of a line meet.
public enum Joins { Fill, Weld, None }
