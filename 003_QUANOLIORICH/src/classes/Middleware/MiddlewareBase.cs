/*
 * Base for the login middlewares. It holds the dependency container, from which subclasses read
 * their services through expression-bodied properties on each access.
 */
using QUANOLIO_RICH.classes.Providers;

namespace QUANOLIO_RICH.classes.middleware;

public abstract class MiddlewareBase
{
    #region Properties and Variables
    protected readonly IDependencyContainerRich Dependencies;
    #endregion

    #region Constructor and Methods
    public MiddlewareBase(IDependencyContainerRich dependencies)
    {
        Dependencies = dependencies;
    }
    #endregion
}
