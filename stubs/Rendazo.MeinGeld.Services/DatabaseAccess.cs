// Stand-in for the host's data layer: an in-memory unit of work with one repository per type.
using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.Services.PocoEntities.Interface;

namespace Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces
{
    public enum ObjectSetChangedTypes
    {
        DataChanged
    }

    public class ObjectSetChangedEventArgs : EventArgs
    {
        public ObjectSetChangedTypes ObjectSetChangedType { get; set; }

        public IStateInfos StateInfos { get; set; }
    }

    public interface IRepository<T>
    {
        event EventHandler<ObjectSetChangedEventArgs> ObjectSetChanged;

        List<T> GetAll();

        void Add(T entity);

        void Delete(T entity);

        void Update(T entity, params int[] modifiedProperties);
    }

    public class Repository<T> : IRepository<T>
    {
        private readonly List<T> _entities = new List<T>();

        public event EventHandler<ObjectSetChangedEventArgs> ObjectSetChanged;

        public List<T> GetAll() => new List<T>(_entities);

        public void Add(T entity)
        {
            _entities.Add(entity);
            RaiseObjectSetChanged(new StateInfos(0));
        }

        public void Delete(T entity)
        {
            _entities.Remove(entity);
            RaiseObjectSetChanged(new StateInfos(1));
        }

        public void Update(T entity, params int[] modifiedProperties) => RaiseObjectSetChanged(new StateInfos(0, modifiedProperties));

        private void RaiseObjectSetChanged(IStateInfos stateInfos)
        {
            ObjectSetChanged?.Invoke(this, new ObjectSetChangedEventArgs { ObjectSetChangedType = ObjectSetChangedTypes.DataChanged, StateInfos = stateInfos });
        }
    }

    /// <summary>
    /// What one change did: how many entities it deleted and which property indexes it modified.
    /// </summary>
    public class StateInfos : IStateInfos, ISummarizedStateInfos
    {
        private readonly int[] _modifiedProperties;

        public StateInfos(int deleteCount, params int[] modifiedProperties)
        {
            DeleteCount = deleteCount;
            _modifiedProperties = modifiedProperties;
        }

        public bool SummarizedWithModifiedProperties { get; set; }

        public ISummarizedStateInfos SummarizedInfos => this;

        public int DeleteCount { get; }

        public bool IsModified(int propertyIndex) => SummarizedWithModifiedProperties && Array.IndexOf(_modifiedProperties, propertyIndex) >= 0;
    }
}

namespace Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces
{
    public interface IUnitOfWork
    {
        IRepository<T> GetRepository<T>();
    }

    public class UnitOfWork : IUnitOfWork
    {
        private readonly Dictionary<Type, object> _repositories = new Dictionary<Type, object>();

        public IRepository<T> GetRepository<T>()
        {
            if (!_repositories.TryGetValue(typeof(T), out object repository))
                _repositories[typeof(T)] = repository = new Repository<T>();
            return (IRepository<T>)repository;
        }
    }
}
