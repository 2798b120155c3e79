namespace QuaviTra.NetStd.Devices.Common
{
  /// <summary>
  /// Generic class usable for any data type implementing <see cref="IComparable{T}"/>.
  /// </summary>
  /// <typeparam name="T">Any type implementing <see cref="IComparable{T}"/>.</typeparam>
  public class Limit<T>
      where T : IComparable<T>
  {
    /// <summary>
    /// Lower is not checked against Upper; if Lower exceeds Upper, both range checks return false
    /// for every value.
    /// </summary>
    public Limit(T lower, T upper)
    {
      Lower = lower;
      Upper = upper;
    }

    public T Lower { get; set; }
    public T Upper { get; set; }

    /// <summary>
    /// Equality and hash use both bounds, so two limits with the same bounds are interchangeable as
    /// dictionary keys.
    /// </summary>
    public override bool Equals(object? obj)
    {
      if (obj is not Limit<T> other)
        return false;

      return EqualityComparer<T>.Default.Equals(Lower, other.Lower) &&
             EqualityComparer<T>.Default.Equals(Upper, other.Upper);
    }

    public override int GetHashCode() => HashCode.Combine(Lower, Upper);

    /// <summary>
    /// Unlike <see cref="IComparable{T}"/>.<see cref="IComparable{T}.CompareTo(T?)"/>
    /// (<see langword="CompareTo"/> returns a negative value, zero, or a positive value)
    /// this method returns check within range [<see cref="Lower"/>, <see cref="Upper"/>].
    /// </summary>
    public bool InRange(T check)
    {

      // Both bounds are inclusive, e.g. [1..5] accepts 1 and 5.
      return check.CompareTo(this.Lower) >= 0 && check.CompareTo(this.Upper) <= 0;
    }

    /// <summary>
    /// Unlike <see cref="IComparable{T}"/>.<see cref="IComparable{T}.CompareTo(T?)"/>
    /// (<see langword="CompareTo"/> returns a negative value, zero, or a positive value)
    /// this method returns check within range (<see cref="Lower"/>, <see cref="Upper"/>).
    /// </summary>
    public bool InRangeExclude(T check)
    {
      // Both bounds are exclusive, e.g. (1..5) rejects 1 and 5 and, for integers, accepts only 2
      // to 4.
      return check.CompareTo(this.Lower) > 0 && check.CompareTo(this.Upper) < 0;
    }

    public override string ToString()
    {
      return $"[{Lower}..{Upper}]";
    }
  }
}
