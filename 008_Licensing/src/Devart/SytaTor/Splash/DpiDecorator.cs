namespace Devart.SytaTor.Splash
{
  /// <summary>
  /// Adds no behaviour of its own; it is a plain Decorator with a single child.
  /// </summary>
  public class DpiDecorator : System.Windows.Controls.Decorator
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DpiDecorator" /> class.
    /// </summary>
    public DpiDecorator()
    {}
  }
}
