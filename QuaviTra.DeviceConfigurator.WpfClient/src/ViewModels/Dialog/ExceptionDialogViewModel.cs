/*
 * Turns an exception and its chain of inner exceptions into one display text, formatted once in
 * the constructor.
 */
using System;
using System.Text;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  public class ExceptionDialogViewModel : NotifyPropertyChanged, IDialogViewModel
  {
    public ExceptionDialogViewModel(Exception exception)
    {
      this.ExceptionText = this.FormatExceptionText(exception);
    }

    public string ExceptionText { get; set; }

    public string Title => string.Empty;

    private string FormatExceptionText(Exception e, StringBuilder sb = null, string indent = null)
    {
      sb = sb ?? new StringBuilder();

      // The top call has no indent and no prefix; each inner level is indented two spaces deeper
      // and prefixed, so the first inner exception starts with "  Inner Exception Found:".
      if (indent == null)
        indent = string.Empty;
      else if (indent.Length > 0)
        sb.AppendFormat("{0}Inner ", indent);

      sb.AppendFormat("Exception Found:\n{0}Type: {1}", indent, e.GetType().FullName);
      sb.AppendFormat("\n{0}Message: {1}", indent, e.Message);
      sb.AppendFormat("\n{0}Source: {1}", indent, e.Source);
      sb.AppendFormat("\n{0}Stacktrace: {1}", indent, e.StackTrace);

      if (e.InnerException != null)
      {
        sb.Append("\n");
        // The recursion reuses the same builder, so the outermost call returns the whole chain.
        return FormatExceptionText(e.InnerException, sb, indent + "  ");
      }

      return sb.ToString();
    }
  }
}
