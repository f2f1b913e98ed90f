// Part of the SQL Server stand-in: SQLite has no OUTER/CROSS APPLY, which EF writes for a
// FirstOrDefault() inside a projection. This rewrites such an APPLY over a single-row subquery into
// correlated scalar subqueries, one per column read, which SQLite runs; so too an APPLY over aggregates
// and DefaultIfEmpty lookups (see OneRow), and an APPLY of a nested list filtered by the outer row into
// a LEFT JOIN on that filter (see Joined). Other APPLYs stay as they are.
// It also folds a CASE nested in another CASE's ELSE into one CASE (a chain of ?: in LINQ), and a
// projection over another row projection into one: EF nests one SELECT per subquery column, and
// SQLite's parser, with its bounded stack, refuses SQL nested that deep.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;

namespace RenraLix.Stubs
{
    internal sealed class SQLiteApplyRewriter : DefaultExpressionVisitor
    {
        internal static DbCommandTree Rewrite(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query == null)
                return tree;
            var rewritten = query.Query.Accept(new SQLiteApplyRewriter());
            return new DbQueryCommandTree(query.MetadataWorkspace, query.DataSpace, rewritten, true, query.UseDatabaseNullSemantics);
        }

        public override DbExpression Visit(DbCaseExpression expression)
        {
            var e = (DbCaseExpression)base.Visit(expression);
            var nested = e.Else as DbCaseExpression;
            if (nested == null)
                return e;
            return DbExpressionBuilder.Case(e.When.Concat(nested.When), e.Then.Concat(nested.Then), nested.Else);
        }

        public override DbExpression Visit(DbProjectExpression expression)
        {
            var e = (DbProjectExpression)base.Visit(expression);
            var chain = Chain.Of(e.Input, true);
            if (chain != null)
                e = chain.BaseBinding.Project(chain.Substitute(e.Projection));
            return Merge(e);
        }

        /// <summary>Project(Project(x, row), f(row)) becomes Project(x, f(row's columns)).</summary>
        private static DbProjectExpression Merge(DbProjectExpression e)
        {
            var inner = e.Input.Expression as DbProjectExpression;
            var row = inner?.Projection as DbNewInstanceExpression;
            if (row == null || !(row.ResultType.EdmType is System.Data.Entity.Core.Metadata.Edm.RowType rowType))
                return e;
            var columns = new Dictionary<string, DbExpression>();
            for (int i = 0; i < rowType.Properties.Count; i++)
                columns[rowType.Properties[i].Name] = row.Arguments[i];
            try
            {
                var projection = e.Projection.Accept(new Substitution(e.Input.VariableName, path =>
                {
                    if (path.Count == 0)
                        throw new NotSupportedException();
                    return Path(columns[path[0]], path.Skip(1));
                }));
                return Merge(inner.Input.Project(projection));
            }
            catch (NotSupportedException)
            {
                return e;
            }
        }

        public override DbExpression Visit(DbFilterExpression expression)
        {
            var e = (DbFilterExpression)base.Visit(expression);
            var chain = Chain.Of(e.Input);
            return chain == null ? e : chain.Rebuild(chain.BaseBinding.Filter(chain.Substitute(e.Predicate)));
        }

        public override DbExpression Visit(DbSortExpression expression)
        {
            var e = (DbSortExpression)base.Visit(expression);
            var chain = Chain.Of(e.Input);
            return chain == null ? e : chain.Rebuild(chain.BaseBinding.Sort(chain.SubstituteKeys(e.SortOrder)));
        }

        public override DbExpression Visit(DbGroupByExpression expression)
        {
            var e = (DbGroupByExpression)base.Visit(expression);
            var chain = Chain.Of(e.Input.Expression.BindAs(e.Input.VariableName));
            if (chain == null)
                return e;
            var group = Chain.Of(e.Input.Expression.BindAs(e.Input.GroupVariableName));
            var baseBinding = chain.BaseBinding;
            var groupName = baseBinding.VariableName + "Group";
            var toGroup = new Substitution(baseBinding.VariableName, path => Path(baseBinding.Variable.ResultType.Variable(groupName), path));
            var names = ((System.Data.Entity.Core.Metadata.Edm.RowType)((System.Data.Entity.Core.Metadata.Edm.CollectionType)e.ResultType.EdmType).TypeUsage.EdmType).Properties.Select(p => p.Name).ToList();
            var keys = e.Keys.Select((k, i) => new KeyValuePair<string, DbExpression>(names[i], chain.Substitute(k)));
            var aggregates = e.Aggregates.Select((a, i) =>
            {
                var function = a as DbFunctionAggregate;
                // The other kind of aggregate, a group aggregate, throws here when the grouping
                // reads through an APPLY chain, and nothing in this rewriter catches it, so the
                // query fails where SQL Server would run the APPLY as written.
                if (function == null)
                    throw new NotSupportedException("APPLY joins are not supported");
                var argument = group.Substitute(function.Arguments[0]).Accept(toGroup);
                return new KeyValuePair<string, DbAggregate>(names[e.Keys.Count + i],
                    function.Distinct ? function.Function.AggregateDistinct(argument) : function.Function.Aggregate(argument));
            });
            return baseBinding.Expression.GroupBindAs(baseBinding.VariableName, groupName).GroupBy(keys, aggregates);
        }

        public override DbExpression Visit(DbSkipExpression expression)
        {
            var e = (DbSkipExpression)base.Visit(expression);
            var chain = Chain.Of(e.Input);
            return chain == null ? e : chain.Rebuild(chain.BaseBinding.Skip(chain.SubstituteKeys(e.SortOrder), e.Count));
        }

        /// <summary>
        /// A binding over a chain of APPLYs whose applied sides give at most one row each: the
        /// input under them (BaseBinding) and how a column path read through the binding's
        /// variable is written over that input.
        /// </summary>
        private sealed class Chain
        {
            private readonly string variable;
            private readonly DbApplyExpression apply;
            private readonly Chain inner;
            private DbApplyExpression lookups;
            private string listName;
            internal DbExpressionBinding BaseBinding { get; private set; }

            /// <summary>
            /// An OUTER APPLY of a list read through the outer row only in its filter (a nested
            /// ToList(), maybe with single-row lookups applied to its rows) as a LEFT JOIN on that
            /// filter; the lookups are read as scalar subqueries.
            /// </summary>
            private static Chain Joined(string variable, DbApplyExpression apply)
            {
                var applied = apply.Apply.Expression;
                var lookups = applied as DbApplyExpression;
                if (lookups != null && (lookups.ExpressionKind != DbExpressionKind.OuterApply || !SingleRow(lookups.Apply.Expression)))
                    return null;
                var rows = lookups == null ? applied : lookups.Input.Expression;
                string listName = "list" + Guid.NewGuid().ToString("N");
                var list = Unfilter(rows, apply.Input.Variable, listName, out var condition);
                if (list == null)
                    return null;
                var join = apply.Input.LeftOuterJoin(list, condition);
                return new Chain(variable, apply, null, join.BindAs("join" + Guid.NewGuid().ToString("N"))) { lookups = lookups, listName = listName };
            }

            /// <summary>
            /// rows = Project(Filter(S, p), columns) where only p's conjuncts read the outer row: the
            /// rows without those conjuncts, with the columns they read added, bound as name, and
            /// the conjuncts over them as the join condition.
            /// </summary>
            private static DbExpressionBinding Unfilter(DbExpression rows, DbVariableReferenceExpression outer, string name, out DbExpression condition)
            {
                condition = null;
                var project = rows as DbProjectExpression;
                var filter = project?.Input.Expression as DbFilterExpression;
                var columns = project?.Projection as DbNewInstanceExpression;
                if (columns == null || filter == null || !(columns.ResultType.EdmType is System.Data.Entity.Core.Metadata.Edm.RowType rowType))
                    return null;
                var conjuncts = new List<DbExpression>();
                Split(filter.Predicate, conjuncts);
                var correlated = conjuncts.Where(c => Reads(c, outer)).ToList();
                var rest = conjuncts.Except(correlated).ToList();
                if (correlated.Count == 0 || Reads(filter.Input.Expression, outer) || Reads(columns, outer))
                    return null;
                var row = filter.Input.Variable;
                var paths = new List<string>();
                try
                {
                    foreach (var c in correlated)
                        c.Accept(new Substitution(row.VariableName, path =>
                        {
                            if (path.Count == 0)
                                throw new NotSupportedException();
                            string key = string.Join(".", path);
                            if (!paths.Contains(key))
                                paths.Add(key);
                            return Path(row, path);
                        }));
                }
                catch (NotSupportedException)
                {
                    return null;
                }
                var input = (rest.Count == 0 ? filter.Input.Expression : filter.Input.Filter(rest.Aggregate(DbExpressionBuilder.And))).BindAs(project.Input.VariableName);
                var added = rowType.Properties.Select((p, i) => new KeyValuePair<string, DbExpression>(p.Name, columns.Arguments[i]))
                    .Concat(paths.Select((path, i) => new KeyValuePair<string, DbExpression>("Corr" + i, Path(input.Variable, path.Split('.')))));
                var list = input.Project(DbExpressionBuilder.NewRow(added)).BindAs(name);
                condition = correlated.Select(c => c.Accept(new Substitution(row.VariableName, path => list.Variable.Property("Corr" + paths.IndexOf(string.Join(".", path))))))
                    .Aggregate(DbExpressionBuilder.And);
                return list;
            }

            private static void Split(DbExpression e, List<DbExpression> conjuncts)
            {
                if (e is DbAndExpression and)
                {
                    Split(and.Left, conjuncts);
                    Split(and.Right, conjuncts);
                }
                else
                    conjuncts.Add(e);
            }

            private static bool Reads(DbExpression e, DbVariableReferenceExpression variable)
            {
                bool reads = false;
                e.Accept(new Substitution(variable.VariableName, path =>
                {
                    reads = true;
                    return Path(variable, path);
                }));
                return reads;
            }

            private Chain(string variable, DbApplyExpression apply, Chain inner, DbExpressionBinding baseBinding)
            {
                this.variable = variable;
                this.apply = apply;
                this.inner = inner;
                BaseBinding = baseBinding;
            }

            internal static Chain Of(DbExpressionBinding binding, bool lists = false)
            {
                var apply = binding.Expression as DbApplyExpression;
                if (apply == null)
                    return null;
                if (!SingleRow(apply.Apply.Expression))
                    return lists && apply.ExpressionKind == DbExpressionKind.OuterApply && !(apply.Input.Expression is DbApplyExpression)
                        ? Joined(binding.VariableName, apply) : null;
                var input = apply.Input;
                Chain inner = null;
                DbExpressionBinding baseBinding = input;
                if (input.Expression is DbApplyExpression)
                {
                    inner = Of(input);
                    if (inner == null)
                        return null;
                    baseBinding = inner.BaseBinding;
                }
                if (apply.ExpressionKind == DbExpressionKind.CrossApply && !OneRow(apply.Apply.Expression))
                {
                    // CROSS APPLY drops the rows for which the applied side is empty.
                    var exists = inner == null ? apply.Apply.Expression : inner.Substitute(apply.Apply.Expression);
                    baseBinding = baseBinding.Filter(exists.IsEmpty().Not()).BindAs(baseBinding.VariableName);
                }
                return new Chain(binding.VariableName, apply, inner, baseBinding);
            }

            private static bool SingleRow(DbExpression e)
            {
                switch (e.ExpressionKind)
                {
                    case DbExpressionKind.Limit:
                        var limit = ((DbLimitExpression)e).Limit as DbConstantExpression;
                        return limit != null && Convert.ToInt64(limit.Value) == 1;
                    case DbExpressionKind.Project:
                        return SingleRow(((DbProjectExpression)e).Input.Expression);
                    case DbExpressionKind.Filter:
                        return SingleRow(((DbFilterExpression)e).Input.Expression);
                    default:
                        return OneRow(e);
                }
            }

            /// <summary>
            /// Sides that always give one row: an aggregate with no keys, a one-row table left-joined
            /// to a subquery (DefaultIfEmpty; the subquery is read as a lookup of its first row), and
            /// cross joins of these.
            /// </summary>
            private static bool OneRow(DbExpression e)
            {
                switch (e.ExpressionKind)
                {
                    case DbExpressionKind.GroupBy:
                        return ((DbGroupByExpression)e).Keys.Count == 0;
                    case DbExpressionKind.LeftOuterJoin:
                        return ((DbJoinExpression)e).Left.Expression is DbNewInstanceExpression;
                    case DbExpressionKind.CrossJoin:
                        return ((DbCrossJoinExpression)e).Inputs.All(i => OneRow(i.Expression));
                    case DbExpressionKind.Project:
                        return OneRow(((DbProjectExpression)e).Input.Expression);
                    default:
                        return false;
                }
            }

            /// <summary>Reads a column path of a one-row side as a scalar subquery.</summary>
            private static DbExpression Lookup(DbExpression applied, IList<string> path)
            {
                var cross = applied as DbCrossJoinExpression;
                var input = cross?.Inputs.FirstOrDefault(i => i.VariableName == path[0]);
                var join = applied as DbJoinExpression;
                if (join != null && OneRow(join) && join.Right.VariableName == path[0])
                    input = join.Right;
                if (input != null && path.Count > 1)
                    return Lookup(input.Expression, path.Skip(1).ToList());
                var row = applied.BindAs("applied" + Guid.NewGuid().ToString("N"));
                return row.Project(Path(row.Variable, path)).Element();
            }

            /// <summary>Puts the APPLYs back above an input that was filtered or sorted below them.</summary>
            internal DbExpression Rebuild(DbExpression newBase)
            {
                // The recursion through inner.Rebuild checks every level, so a filter, sort or
                // skip above a chain with any CROSS APPLY in it throws and fails the query, while
                // SQL Server runs such a CROSS APPLY directly.
                if (apply.ExpressionKind == DbExpressionKind.CrossApply)
                    throw new NotSupportedException("APPLY joins are not supported");
                DbExpression input = inner == null ? newBase : inner.Rebuild(newBase);
                var inputBinding = input.BindAs(apply.Input.VariableName);
                return inputBinding.OuterApply(apply.Apply);
            }

            internal DbExpression Substitute(DbExpression e)
            {
                return e.Accept(new Substitution(variable, Resolve));
            }

            internal IList<DbSortClause> SubstituteKeys(IList<DbSortClause> keys)
            {
                return keys.Select(k => k.Ascending
                    ? (string.IsNullOrEmpty(k.Collation) ? Substitute(k.Expression).ToSortClause() : Substitute(k.Expression).ToSortClause(k.Collation))
                    : (string.IsNullOrEmpty(k.Collation) ? Substitute(k.Expression).ToSortClauseDescending() : Substitute(k.Expression).ToSortClauseDescending(k.Collation)))
                    .ToList();
            }

            /// <summary>Writes path (read through this chain's variable) over the base input.</summary>
            private DbExpression Resolve(IList<string> path)
            {
                // Reading the whole row through the chain's variable, with no column named, throws
                // and fails the query, where SQL Server would simply take the APPLY's row.
                if (path.Count == 0)
                    throw new NotSupportedException("APPLY joins are not supported");
                if (listName != null)
                    return ResolveJoined(path);
                if (path[0] == apply.Input.VariableName)
                {
                    var rest = path.Skip(1).ToList();
                    return inner != null ? inner.Resolve(rest) : Path(BaseBinding.Variable, rest);
                }
                if (path[0] == apply.Apply.VariableName && path.Count > 1)
                {
                    var applied = inner == null ? apply.Apply.Expression : inner.Substitute(apply.Apply.Expression);
                    return Lookup(applied, path.Skip(1).ToList());
                }
                // A path that starts with neither side's variable, or that names the applied side
                // without a column, throws as well and fails the query instead of running as an
                // APPLY on SQL Server.
                throw new NotSupportedException("APPLY joins are not supported");
            }

            private DbExpression ResolveJoined(IList<string> path)
            {
                var rest = path.Skip(1).ToList();
                if (path[0] == apply.Input.VariableName)
                    return Path(BaseBinding.Variable.Property(apply.Input.VariableName), rest);
                if (path[0] != apply.Apply.VariableName)
                    throw new NotSupportedException("APPLY joins are not supported");
                var list = BaseBinding.Variable.Property(listName);
                if (lookups == null)
                    return Path(list, rest);
                if (rest.Count > 0 && rest[0] == lookups.Input.VariableName)
                    return Path(list, rest.Skip(1));
                if (rest.Count > 1 && rest[0] == lookups.Apply.VariableName)
                    return Lookup(lookups.Apply.Expression.Accept(new Substitution(lookups.Input.VariableName, p => Path(list, p))), rest.Skip(1).ToList());
                // In the joined form, only paths to the outer row, to the list's columns and to
                // columns of a single-row lookup can be read; any other path throws, where SQL
                // Server would run the original OUTER APPLY.
                throw new NotSupportedException("APPLY joins are not supported");
            }
        }

        /// <summary>Reads the property path from root, one member after another.</summary>
        private static DbExpression Path(DbExpression root, IEnumerable<string> path)
        {
            foreach (var name in path)
                root = root.Property(name);
            return root;
        }

        /// <summary>Replaces every property path read through one variable.</summary>
        private sealed class Substitution : DefaultExpressionVisitor
        {
            private readonly string variable;
            private readonly Func<IList<string>, DbExpression> resolve;

            internal Substitution(string variable, Func<IList<string>, DbExpression> resolve)
            {
                this.variable = variable;
                this.resolve = resolve;
            }

            public override DbExpression Visit(DbPropertyExpression expression)
            {
                var path = new List<string>();
                DbExpression current = expression;
                while (current is DbPropertyExpression property)
                {
                    path.Insert(0, property.Property.Name);
                    current = property.Instance;
                }
                var reference = current as DbVariableReferenceExpression;
                if (reference == null || reference.VariableName != variable)
                    return base.Visit(expression);
                return resolve(path);
            }

            public override DbExpression Visit(DbVariableReferenceExpression expression)
            {
                if (expression.VariableName == variable)
                    return resolve(new List<string>());
                return base.Visit(expression);
            }
        }
    }
}
