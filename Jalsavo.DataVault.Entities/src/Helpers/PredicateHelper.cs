/*
 * Retargets a lambda written against TEntity so that it runs against TDto, by swapping its
 * parameter for a new one of type TDto. ReplaceVisitor walks the body, replacing the old parameter
 * and re-resolving by name on TDto each member accessed directly on it, so both types need
 * same-named members.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Jalsavo.DataVault.Entities.Helpers {
    public static class PredicateHelper {
        public static Expression<Func<TDto, bool>> ConvertBooleanExpression<TEntity, TDto>(Expression<Func<TEntity, bool>> expression) {
            // Keeping the original parameter name leaves the rewritten lambda reading the same as
            // the input.
            var parameter = Expression.Parameter(typeof(TDto), expression.Parameters[0].Name!);
            var body = new ReplaceVisitor(expression.Parameters[0], parameter).Visit(expression.Body);
            return Expression.Lambda<Func<TDto, bool>>(body!, parameter);
        }
        public static Expression<Func<TDto, object>> ConvertObjectExpression<TEntity, TDto>(Expression<Func<TEntity, object>> expression) {
            var parameter = Expression.Parameter(typeof(TDto), expression.Parameters[0].Name!);
            var body = new ReplaceVisitor(expression.Parameters[0], parameter).Visit(expression.Body);
            return Expression.Lambda<Func<TDto, object>>(body!, parameter);
        }

        private class ReplaceVisitor : ExpressionVisitor {
            private readonly ParameterExpression _oldParam;
            private readonly ParameterExpression _newParam;

            public ReplaceVisitor(ParameterExpression oldParam, ParameterExpression newParam) {
                _oldParam = oldParam;
                _newParam = newParam;
            }

            protected override Expression VisitParameter(ParameterExpression node) {
                return ReferenceEquals(node, _oldParam) ? _newParam : base.VisitParameter(node);
            }

            protected override Expression VisitMember(MemberExpression node) {
                if (ReferenceEquals(node.Expression, _oldParam)) {
                    var visitedExpression = Visit(node.Expression);
                    // First throws InvalidOperationException if TDto has no member of that name;
                    // members reached through a deeper chain such as x.A.B keep TEntity's member
                    // info.
                    var member = _newParam.Type.GetMember(node.Member.Name).First();
                    return Expression.MakeMemberAccess(visitedExpression, member);
                }
                return base.VisitMember(node);
            }
        }
    }
}
