// Stand-in for MethodDecorator.Fody.Interfaces (not served by any registry): the decorator interface only, no weaver.
using System.Reflection;

namespace MethodDecorator.Fody.Interfaces;

public interface IMethodDecorator
{
    void Init(object instance, MethodBase method, object[] args);
    void OnEntry();
    void OnExit();
    void OnException(Exception exception);
}
