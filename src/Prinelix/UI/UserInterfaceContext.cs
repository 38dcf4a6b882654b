// The game's user interface scope: `using (new UserInterfaceContext(ui)) { ... }` makes ui the current interface while views are created.
using System;
using System.Collections.Generic;

namespace Prinelix.UI
{
    /// <summary>
    /// Opens a scope in which UserInterface.Current is the given interface. Scopes nest; disposing
    /// one restores the interface of the scope around it.
    /// </summary>
    public sealed class UserInterfaceContext : IDisposable
    {
        private static readonly List<UserInterfaceContext> _open = new List<UserInterfaceContext>();

        private readonly UserInterface _userInterface;
        private bool _disposed;

        internal static UserInterface Current
        {
            get { return _open.Count > 0 ? _open[_open.Count - 1]._userInterface : null; }
        }

        public UserInterfaceContext(UserInterface userInterface)
        {
            _userInterface = userInterface;
            _open.Add(this);
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _open.Remove(this);
        }
    }
}
