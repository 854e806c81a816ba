    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    
    namespace FakturaMVVM.Core
    {
        public class BaseNotifyErrorViewModel : BaseViewModel, INotifyDataErrorInfo
        {
            /// <summary>
            /// Przechowuje błędy walidacji.
            /// Kluczem jest nazwa właściwości poddawanej walidacji.
            /// Wartością jest lista błędów dla właściwości.
            /// </summary>
            private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
    
            /// <summary>
            /// Określa czy byłyekolwiek błędy walidacji.
            /// Jeżeli ten property zwróci false, oznacza to że wszystkie dane na formatrce
            /// przeszły walidację poprawnie i można przystąpić do zapisu danych.
            /// </summary>
            public bool HasErrors
            {
                // RemoveError drops the whole key, so a property with no error never keeps an
                // empty entry that would hold this true.
                get { return _errors.Count > 0; }
            }
    
            /// <summary>
            /// Metoda zwraca listę błędów dla konkretnej właściwości.
            /// </summary>
            /// <param name="propertyName">Nazwa właściwości dla której chcemy wyświetlić błędy walidacji.</param>
            /// <returns>Obiekt reprezentujący listę błędów dla właściwości.</returns>
            public System.Collections.IEnumerable GetErrors(string propertyName)
            {
                // A null name, used to ask for object-level errors, and a property never validated
                // both return null, read as "no errors".
                if (propertyName != null && _errors.ContainsKey(propertyName))
                    return _errors[propertyName];
                else
                    return null;
            }
    
            /// <summary>
            /// Dodaje błąd walidacji reguły dla właściwości.
            /// </summary>
            /// <param name="propertyName">Nazwa właściwości dla.</param>
            /// <param name="error">Błąd walidacji reguły.</param>
            public void AddError(string propertyName, string error)
            {
                // Replaces any earlier list, so a property holds at most one message. A later
                // failing rule overwrites the earlier message, and a null name throws.
                _errors[propertyName] = new List<string>() { error };
                NotifyErrorsChanged(propertyName);
            }
    
            /// <summary>
            /// Usuwa wszystkie błędy walidacji dla danej właściwości.
            /// </summary>
            /// <param name="propertyName">Nazwa właściwości.</param>
            public void RemoveError(string propertyName)
            {
                if (_errors.ContainsKey(propertyName))
                    _errors.Remove(propertyName);
                // The event is raised even when nothing was removed, so bound controls re-query
                // after every validation pass.
                NotifyErrorsChanged(propertyName);
            }
    
            /// <summary>
            /// Zdarzenie informujące o zmianie błędów walidacji dla właściwości
            /// którego nazwa jest przekazana w sygnaturze.
            /// </summary>
            public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
    
            /// <summary>
            /// Metoda wysyłajca nadrzędnemu interface zdarzenie o zmianie błędów
            /// walidacji danej właściwości.
            /// </summary>
            public void NotifyErrorsChanged(string propertyName)
            {
                if (ErrorsChanged != null)
                    ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }
