using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Interface IEECommCommand
/// </summary>
/// <typeparam name="TParam">The type of the t parameter.</typeparam>
/// <typeparam name="TResult">The type of the t result.</typeparam>
public interface IEECommCommand<TParam, TResult> {

	/// <summary>
	/// Executes the asynchronous.
	/// </summary>
	/// <param name="protocol">The protocol.</param>
	/// <param name="param">The parameter.</param>
	/// <returns>Task&lt;TResult&gt;.</returns>
	Task<TResult> ExecuteAsync (IEECommProtocol protocol, TParam param);
}
