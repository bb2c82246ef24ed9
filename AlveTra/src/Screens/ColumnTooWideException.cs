using System;

namespace AlveTra
{
  /// <summary>
  /// A column is too wide to fit on a printed page.
  /// </summary>
  public class ColumnTooWideException : Exception
  {
    public ColumnTooWideException(string message) : base(message)
    {
    }
  }
}
