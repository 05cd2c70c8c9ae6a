// Stand-in for Vectrosity's LineType: whether the points form one connected line or separate pairs.
public enum LineType { Continuous, Discrete }
