window.FortuneWheel = (function () {
    const spinMs = 10000;
    let turns = 0;

    const list = () => document.getElementById('fortune-wheel-list');

    const load = items => {
        const wheel = list();
        if (!wheel) return;
        const angle = 360 / items.length;
        wheel.innerHTML = '';
        items.forEach((item, i) => {
            const section = document.createElement('li');
            section.style.transform = `rotate(${i * angle}deg)`;
            section.innerHTML = `<img src="${item.imagePath}" alt="" title="${item.name || ''}">`;
            wheel.appendChild(section);
        });
        turns = 0;
        wheel.style.transition = 'none';
        wheel.style.transform = 'rotate(0deg)';
    };

    return {
        LoadingAssetNFTOnPage: load,

        StartRouletteNFT: (items, index) => {
            const wheel = list();
            if (!wheel) return;
            if (wheel.children.length !== items.length) load(items);
            wheel.querySelectorAll('li.active').forEach(li => li.classList.remove('active'));
            turns += 5;
            wheel.getBoundingClientRect();
            wheel.style.transition = `transform ${spinMs}ms cubic-bezier(0.15, 0.6, 0.1, 1)`;
            wheel.style.transform = `rotate(${turns * 360 - index * 360 / items.length}deg)`;
        },

        ActiveWinningSection: index => {
            const section = list() && list().children[index];
            if (section) section.classList.add('active');
        }
    };
})();

window.CommonSwiper = (function () {
    const copies = 6;
    const spinMs = 10000;
    let count = 0;

    const track = () => document.getElementById('swiper-list');

    const slideAt = index => track() && track().children[(copies - 2) * count + index];

    return {
        InitializeSwiper: () => {
            const strip = track();
            if (!strip) return;
            strip.querySelectorAll('.active').forEach(slide => slide.classList.remove('active'));
            strip.style.transition = 'none';
            strip.style.transform = 'translateX(0)';
        },

        FillSwiper: items => {
            const strip = track();
            if (!strip) return;
            count = items.length;
            strip.innerHTML = '';
            for (let c = 0; c < copies; c++) {
                items.forEach(item => {
                    const slide = document.createElement('div');
                    slide.className = 'swiper-slide';
                    slide.innerHTML = `<img src="${item.imagePath}" alt="" title="${item.name || ''}">`;
                    strip.appendChild(slide);
                });
            }
        },

        StartRouletteNFT: (imagePath, index) => {
            const strip = track();
            const slide = slideAt(index);
            if (!slide) return;
            window.CommonSwiper.InitializeSwiper();
            slide.querySelector('img').src = imagePath;
            const offset = slide.offsetLeft + slide.offsetWidth / 2 - strip.parentElement.clientWidth / 2;
            strip.getBoundingClientRect();
            strip.style.transition = `transform ${spinMs}ms cubic-bezier(0.15, 0.6, 0.1, 1)`;
            strip.style.transform = `translateX(${-offset}px)`;
        },

        ActiveWinningSection: index => {
            const slide = slideAt(index);
            if (slide) slide.classList.add('active');
        }
    };
})();
