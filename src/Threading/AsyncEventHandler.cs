using System;
using System.Threading.Tasks;

namespace QuareFen.Threading
{
    /// <summary>
    /// An event handler whose work the raiser can await.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    public delegate Task AsyncEventHandler(object sender, EventArgs e);
}
