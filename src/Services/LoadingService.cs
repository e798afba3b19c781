/*
 * Holds one shared loading flag; Show and Hide set it and raise OnChange so that subscribers can
 * re-read IsLoading.
 */
using Microsoft.AspNetCore.Components;

namespace BriviTro.Services
{
    public class LoadingService
    {
        private bool isLoading;

        public event Action? OnChange;

        public bool IsLoading => isLoading;

        public void Show()
        {
            isLoading = true;
            OnChange?.Invoke();
        }

        public void Hide()
        {
            isLoading = false;
            OnChange?.Invoke();
        }
    }
}
