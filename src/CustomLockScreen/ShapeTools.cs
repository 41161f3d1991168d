/*
 * Builds filled WPF Path elements for a fixed set of shapes, each drawn as one closed PathFigure
 * with its points laid out in a nominal 200 by 200 box. CreatePath maps a ShapeType value to one
 * of the per-shape factory methods. Each factory repeats the same steps: create a Path with
 * Stretch.Fill, create a PathGeometry holding one PathFigure marked filled and closed, add line or
 * arc segments from a start point, then assign the geometry to Data. No state is kept between
 * calls, and every factory call constructs a new element, so each result can go into its own
 * container. No Fill or Stroke brush is set here, so callers must supply one for the shape to
 * show.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;

namespace CustomLockScreen
{
    /// <summary>
    /// Класс для создания контролов класса Path, используется
    /// в основном для создания фигур
    /// </summary>
    public class ShapeTools
    {
        /// <summary>
        /// Создание контрола Path на основе типа фигуры
        /// </summary>
        public static Shape CreatePath(ShapeTools.ShapeType type)
        {
            // Each ShapeType member maps to one factory, and this switch is the only link between
            // the enum and the methods below, so a new shape needs both a new member and a new
            // case here. For example, ShapeType.Drop (10) reaches CreateDropPath.
            switch (type)
            {
                case ShapeType.Rect: return ShapeTools.CreateRectanglePath();
                case ShapeType.Ellipse: return ShapeTools.CreateEllipsePath();
                case ShapeType.Heart: return ShapeTools.CreateHeartPath();
                case ShapeType.UpTriangle: return ShapeTools.CreateUpTrianglePath();
                case ShapeType.DownTriangle: return ShapeTools.CreateDownTrianglePath();
                case ShapeType.UpOctagon: return ShapeTools.CreateUpOctagonPath();
                case ShapeType.DownOctagon: return ShapeTools.CreateDownOctagonPath();
                case ShapeType.FiveFlower: return ShapeTools.CreateFiveFlowerPath();
                case ShapeType.Geksagon: return ShapeTools.CreateGeksagonPath();
                case ShapeType.SixFlower: return ShapeTools.CreateSixFlowerPath();
                case ShapeType.Drop: return ShapeTools.CreateDropPath();
                case ShapeType.SixStar: return ShapeTools.CreateSixStarPath();
                case ShapeType.FiveStar: return ShapeTools.CreateFiveStarPath();
                case ShapeType.Leaf: return ShapeTools.CreateLeafPath();
                // Reached only by a value outside the declared members, such as the int 14 cast to
                // ShapeType. The caller then gets null rather than an exception and has to check
                // for it.
                default: return null;
            }
        }

        /// <summary>
        /// Square traced from the top-left corner down the left side, along the bottom and up the
        /// right side, with corners at 0 and 200 on both axes. Stretch.Fill turns it into whatever
        /// rectangle the layout gives the element.
        /// </summary>
        public static Shape CreateRectanglePath()
        {
            //Создание фигуры
            Path rectPath = new Path();
            //Создание геометрического пути для рисования фигуры
            rectPath.Stretch = Stretch.Fill;
            // One geometry with one figure: the StartPoint plus the ordered segment list is the
            // whole outline. Segments are drawn in the order they are added, so reordering the Add
            // calls changes the shape.
            PathGeometry rectGeometry = new PathGeometry();
            PathFigure rectFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            rectFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            rectFigure.IsClosed = true;

            // Задаем начальную точку
            rectFigure.StartPoint = new Point(0, 0);

            // Левая сторона
            LineSegment LeftLine = new LineSegment();
            LeftLine.Point = new Point(0, 200);
            rectFigure.Segments.Add(LeftLine);

            // Нижняя часть
            LineSegment BottomLine = new LineSegment();
            BottomLine.Point = new Point(200, 200);
            rectFigure.Segments.Add(BottomLine);

            // Правая часть
            LineSegment RightLine = new LineSegment();
            RightLine.Point = new Point(200, 0);
            rectFigure.Segments.Add(RightLine);

            // Returns to the start point (0,0). With IsClosed also set, the closing edge then has
            // zero length, so the outline is the same either way.
            LineSegment TopLine = new LineSegment();
            TopLine.Point = new Point(0, 0);
            rectFigure.Segments.Add(TopLine);

            // Добавляем путь в геометрию
            rectGeometry.Figures.Add(rectFigure);

            // Задаем фигуре полученный геометрический путь
            rectPath.Data = rectGeometry;

            return rectPath;
        }

        /// <summary>
        /// Circle of diameter 200 built from two half arcs. The element stretches it to an ellipse
        /// when its width and height differ.
        /// </summary>
        public static Shape CreateEllipsePath()
        {
            //Создание фигуры
            Path pathElipse = new Path();
            //Создание геометрического пути для рисования фигуры
            pathElipse.Stretch = Stretch.Fill;
            PathGeometry ellipseGeometry = new PathGeometry();
            PathFigure ellipseFigure = new PathFigure();

            //Обозначаем, что тело кружка закрашенно
            ellipseFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            ellipseFigure.IsClosed = true;

            // Задаем начальную точку
            ellipseFigure.StartPoint = new Point(0, 100);

            // The radius is half the 200-wide gap between the arc endpoints (0,100) and (200,100),
            // so each arc is exactly a half circle centred on (100,100).
            double r = 100.0;

            // Верхний сегмент
            ArcSegment topSegment = new ArcSegment();
            // With the endpoints a full diameter apart, the large and small arcs coincide.
            // Sweeping clockwise from the left point passes through the top, (100,0).
            topSegment.IsLargeArc = true;
            topSegment.Size = new System.Windows.Size(r, r);
            topSegment.SweepDirection = SweepDirection.Clockwise;
            topSegment.Point = new System.Windows.Point(200, 100);
            ellipseFigure.Segments.Add(topSegment);

            // Нижний сегмент
            ArcSegment bottomSegment = new ArcSegment();
            bottomSegment.IsLargeArc = true;
            bottomSegment.Size = new System.Windows.Size(r, r);
            bottomSegment.SweepDirection = SweepDirection.Clockwise;
            // Continuing clockwise from (200,100) back to the start passes through the bottom,
            // (100,200), which completes the circle.
            bottomSegment.Point = new Point(0, 100);
            ellipseFigure.Segments.Add(bottomSegment);

            // Добавляем путь в геометрию
            ellipseGeometry.Figures.Add(ellipseFigure);


            // Задаем фигуре полученный геометрический путь
            pathElipse.Data = ellipseGeometry;

            return pathElipse;
        }

        /// <summary>
        /// Heart symmetric about x = 50, made of two small arcs for the lobes and two wide arcs
        /// meeting at the bottom tip (50,85). Its points sit in a box much smaller than 200 by 200,
        /// but Stretch.Fill scales the geometry's own bounds, so it still fills the element like
        /// the other shapes.
        /// </summary>
        public static Shape CreateHeartPath()
        {
            //Создание фигуры
            Path heartPath = new Path();
            //Создание геометрического пути для рисования фигуры
            heartPath.Stretch = Stretch.Fill;
            PathGeometry heartGeometry = new PathGeometry();
            PathFigure heartFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            heartFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            heartFigure.IsClosed = true;

            // Задаем начальную точку
            heartFigure.StartPoint = new Point(50, 20);

            // Левый полукруг
            ArcSegment leftSegment = new ArcSegment();
            // The chord from (50,20) to (20,60) is 50 long, more than the 40 a radius of 20 can
            // span. The arc is therefore drawn with its radius enlarged to fit, giving a half
            // circle of diameter 50 that bulges up and to the left.
            leftSegment.Size = new System.Windows.Size(20, 20);
            leftSegment.SweepDirection = SweepDirection.Counterclockwise;
            leftSegment.Point = new Point(20, 60);
            heartFigure.Segments.Add(leftSegment);

            // Левый угол
            ArcSegment bottomLeftSegment = new ArcSegment();
            // A radius of 250 over a chord of about 39, from (20,60) to (50,85), gives a nearly
            // straight, gently curved edge down to the tip.
            bottomLeftSegment.Size = new System.Windows.Size(250, 250);
            bottomLeftSegment.SweepDirection = SweepDirection.Clockwise;
            bottomLeftSegment.Point = new Point(50, 85);
            heartFigure.Segments.Add(bottomLeftSegment);

            // Правый угол
            ArcSegment bottomRightSegment = new ArcSegment();
            bottomRightSegment.Size = new System.Windows.Size(250, 250);
            bottomRightSegment.SweepDirection = SweepDirection.Clockwise;
            // Mirror of the previous segment about x = 50, where 20 maps to 80. Because the radius
            // and sweep match, both lower sides curve the same way.
            bottomRightSegment.Point = new Point(80, 60);
            heartFigure.Segments.Add(bottomRightSegment);

            // Правый полукруг
            ArcSegment rightSegment = new ArcSegment();
            rightSegment.Size = new System.Windows.Size(20, 20);
            rightSegment.SweepDirection = SweepDirection.Counterclockwise;
            // The right lobe mirrors the left one and ends on the start point (50,20), so the
            // closing edge adds nothing.
            rightSegment.Point = new Point(50, 20);
            heartFigure.Segments.Add(rightSegment);


            // Добавляем путь в геометрию
            heartGeometry.Figures.Add(heartFigure);

            // Задаем фигуре полученный геометрический путь
            heartPath.Data = heartGeometry;

            return heartPath;
        }

        /// <summary>
        /// Apex at (100,0), centred over a base that runs along y = 200 from x 0 to 200.
        /// </summary>
        public static Shape CreateUpTrianglePath()
        {
            //Создание фигуры
            Path upTrianglePath = new Path();
            //Создание геометрического пути для рисования фигуры
            upTrianglePath.Stretch = Stretch.Fill;
            PathGeometry upTriangleGeometry = new PathGeometry();
            PathFigure upTriangleFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            upTriangleFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            upTriangleFigure.IsClosed = true;

            // Задаем начальную точку
            upTriangleFigure.StartPoint = new Point(100, 0);

            // Левая сторона фигуры
            LineSegment leftLine = new LineSegment();
            leftLine.Point = new Point(0, 200);
            upTriangleFigure.Segments.Add(leftLine);

            // Нижняя сторона фигуры
            LineSegment rightLine = new LineSegment();
            rightLine.Point = new Point(200, 200);
            upTriangleFigure.Segments.Add(rightLine);

            // Последнее соединение фигуры
            LineSegment topLine = new LineSegment();
            topLine.Point = new Point(100, 0);
            upTriangleFigure.Segments.Add(topLine);

            // Добавляем путь в геометрию
            upTriangleGeometry.Figures.Add(upTriangleFigure);

            // Задаем фигуре полученный геометрический путь
            upTrianglePath.Data = upTriangleGeometry;

            return upTrianglePath;
        }

        /// <summary>
        /// Vertical mirror of the up triangle: the base runs along y = 0 and the apex is at
        /// (100,200). Here 000 is simply the number zero.
        /// </summary>
        public static Shape CreateDownTrianglePath()
        {
            //Создание фигуры
            Path downTrianglePath = new Path();
            //Создание геометрического пути для рисования фигуры
            downTrianglePath.Stretch = Stretch.Fill;
            PathGeometry downTriangleGeometry = new PathGeometry();
            PathFigure downTriangleFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            downTriangleFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            downTriangleFigure.IsClosed = true;

            // Задаем начальную точку
            downTriangleFigure.StartPoint = new Point(0, 0);

            // Верхняя сторона фигуры
            LineSegment topLine = new LineSegment();
            topLine.Point = new Point(200, 000);
            downTriangleFigure.Segments.Add(topLine);

            // Правая сторона фигуры
            LineSegment rightLine = new LineSegment();
            rightLine.Point = new Point(100, 200);
            downTriangleFigure.Segments.Add(rightLine);

            // Последнее соединение фигуры
            LineSegment leftline = new LineSegment();
            leftline.Point = new Point(0, 000);
            downTriangleFigure.Segments.Add(leftline);

            // Добавляем путь в геометрию
            downTriangleGeometry.Figures.Add(downTriangleFigure);

            // Задаем фигуре полученный геометрический путь
            downTrianglePath.Data = downTriangleGeometry;

            return downTrianglePath;
        }

        /// <summary>
        /// The outline has five corners: (100,0), (0,77), (38,200), (162,200) and (200,77). It is
        /// symmetric about x = 100, since 38 + 162 = 200.
        /// </summary>
        public static Shape CreateUpOctagonPath()
        {
            //Создание фигуры
            Path upOctagonPath = new Path();
            //Создание геометрического пути для рисования фигуры
            upOctagonPath.Stretch = Stretch.Fill;
            PathGeometry upOctagonGeometry = new PathGeometry();
            PathFigure upOctagonFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            upOctagonFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            upOctagonFigure.IsClosed = true;

            // Задаем начальную точку
            upOctagonFigure.StartPoint = new Point(100, 0);

            // Левая сторона фигуры
            LineSegment topLeftLine = new LineSegment();
            topLeftLine.Point = new Point(0, 77);
            upOctagonFigure.Segments.Add(topLeftLine);

            // Левая нижняя сторона фигуры
            LineSegment bottomLeftLine = new LineSegment();
            // The base corners sit 38 in from each side, so the base is 124 wide, while the widest
            // span is the full 200 at y = 77.
            bottomLeftLine.Point = new Point(38, 200);
            upOctagonFigure.Segments.Add(bottomLeftLine);

            // Нижняя сторона фигуры
            LineSegment bottomRightLine = new LineSegment();
            bottomRightLine.Point = new Point(162, 200);
            upOctagonFigure.Segments.Add(bottomRightLine);

            // Правая нижняя сторона фигуры
            LineSegment topRightLine = new LineSegment();
            topRightLine.Point = new Point(200, 77);
            upOctagonFigure.Segments.Add(topRightLine);

            LineSegment topLine = new LineSegment();
            topLine.Point = new Point(100, 000);
            upOctagonFigure.Segments.Add(topLine);

            // Добавляем путь в геометрию
            upOctagonGeometry.Figures.Add(upOctagonFigure);

            // Задаем фигуре полученный геометрический путь
            upOctagonPath.Data = upOctagonGeometry;

            return upOctagonPath;
        }

        /// <summary>
        /// Uses the same five corners as CreateUpOctagonPath flipped vertically, with each y
        /// becoming 200 - y. So 77 turns into 123, the apex at 0 moves to 200, and the base at 200
        /// moves to 0.
        /// </summary>
        public static Shape CreateDownOctagonPath()
        {
            //Создание фигуры
            Path downOctagonPath = new Path();
            //Создание геометрического пути для рисования фигуры
            downOctagonPath.Stretch = Stretch.Fill;
            PathGeometry downOctagonGeometry = new PathGeometry();
            PathFigure downOctagonFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            downOctagonFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            downOctagonFigure.IsClosed = true;

            // Задаем начальную точку
            downOctagonFigure.StartPoint = new Point(38, 0);

            // Левая сторона фигуры
            LineSegment topLeftLine = new LineSegment();
            topLeftLine.Point = new Point(0, 123);
            downOctagonFigure.Segments.Add(topLeftLine);

            // Левая нижняя сторона фигуры
            LineSegment bottomLeftLine = new LineSegment();
            bottomLeftLine.Point = new Point(100, 200);
            downOctagonFigure.Segments.Add(bottomLeftLine);

            // Правая нижняя сторона фигуры
            LineSegment bottomRightLine = new LineSegment();
            bottomRightLine.Point = new Point(200, 123);
            downOctagonFigure.Segments.Add(bottomRightLine);

            // Правая сторона фигуры
            LineSegment topRightLine = new LineSegment();
            topRightLine.Point = new Point(162, 0);
            downOctagonFigure.Segments.Add(topRightLine);

            LineSegment topLine = new LineSegment();
            topLine.Point = new Point(38, 0);
            downOctagonFigure.Segments.Add(topLine);

            // Добавляем путь в геометрию
            downOctagonGeometry.Figures.Add(downOctagonFigure);

            // Задаем фигуре полученный геометрический путь
            downOctagonPath.Data = downOctagonGeometry;

            return downOctagonPath;
        }

        /// <summary>
        /// Uses the five corners of CreateDownOctagonPath, starting at (38,0), but joins them with
        /// arcs instead of lines, giving a rounded five-lobed outline.
        /// </summary>
        public static Shape CreateFiveFlowerPath()
        {
            //Создание фигуры
            Path fiveFlowerPath = new Path();
            //Создание геометрического пути для рисования фигуры
            fiveFlowerPath.Stretch = Stretch.Fill;
            PathGeometry fiveFlowerGeometry = new PathGeometry();
            PathFigure fiveFlowerFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            fiveFlowerFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            fiveFlowerFigure.IsClosed = true;

            // Задаем начальную точку
            fiveFlowerFigure.StartPoint = new Point(38, 0);

            // Every chord is far longer than 2 * r. The shortest, (38,0) to (162,0), is 124
            // against 40, so each arc is enlarged to a half circle over its chord. Changing r has
            // no visible effect while it stays below 62.
            double r = 20.0;

            ArcSegment topLeftSegment = new ArcSegment();
            topLeftSegment.Size = new System.Windows.Size(r, r);
            // Corners are visited top-left, left, bottom, right, top-right, which runs
            // counterclockwise on screen. A counterclockwise sweep on each edge therefore bulges
            // outward, turning every edge into a petal.
            topLeftSegment.SweepDirection = SweepDirection.Counterclockwise;
            topLeftSegment.Point = new System.Windows.Point(0, 123);
            fiveFlowerFigure.Segments.Add(topLeftSegment);

            ArcSegment bottomLeftSegment = new ArcSegment();
            bottomLeftSegment.Size = new System.Windows.Size(r, r);
            bottomLeftSegment.SweepDirection = SweepDirection.Counterclockwise;
            bottomLeftSegment.Point = new Point(100, 200);
            fiveFlowerFigure.Segments.Add(bottomLeftSegment);

            ArcSegment bottomRightSegment = new ArcSegment();
            bottomRightSegment.Size = new System.Windows.Size(r, r);
            bottomRightSegment.SweepDirection = SweepDirection.Counterclockwise;
            bottomRightSegment.Point = new Point(200, 123);
            fiveFlowerFigure.Segments.Add(bottomRightSegment);

            ArcSegment topRightSegment = new ArcSegment();
            topRightSegment.Size = new System.Windows.Size(r, r);
            topRightSegment.SweepDirection = SweepDirection.Counterclockwise;
            topRightSegment.Point = new Point(162, 0);
            fiveFlowerFigure.Segments.Add(topRightSegment);

            ArcSegment TopSegment = new ArcSegment();
            TopSegment.Size = new System.Windows.Size(r, r);
            TopSegment.SweepDirection = SweepDirection.Counterclockwise;
            TopSegment.Point = new Point(38, 0);
            fiveFlowerFigure.Segments.Add(TopSegment);

            fiveFlowerGeometry.Figures.Add(fiveFlowerFigure);

            // Задаем фигуре полученный геометрический путь
            fiveFlowerPath.Data = fiveFlowerGeometry;

            return fiveFlowerPath;
        }

        /// <summary>
        /// Six corners: (43,0), (0,100), (43,200), (157,200), (200,100) and (157,0). The slanted
        /// edges measure about 109 and the flat ones 114, so before stretching the hexagon is close
        /// to regular but not exact.
        /// </summary>
        public static Shape CreateGeksagonPath()
        {
            //Создание фигуры
            Path geksagonPath = new Path();
            //Создание геометрического пути для рисования фигуры
            geksagonPath.Stretch = Stretch.Fill;
            PathGeometry geksagonGeometry = new PathGeometry();
            PathFigure geksagonFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            geksagonFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            geksagonFigure.IsClosed = true;

            // Задаем начальную точку
            geksagonFigure.StartPoint = new Point(43, 0);

            // Левая сторона фигуры
            LineSegment topLeftLine = new LineSegment();
            // The side points sit at mid-height, y = 100, and 43 + 157 = 200, so the outline is
            // symmetric both left to right and top to bottom.
            topLeftLine.Point = new Point(0, 100);
            geksagonFigure.Segments.Add(topLeftLine);

            // Левая сторона фигуры
            LineSegment bottomLeftLine = new LineSegment();
            bottomLeftLine.Point = new Point(43, 200);
            geksagonFigure.Segments.Add(bottomLeftLine);

            // Нижняя сторона фигуры
            LineSegment bottomRightLine = new LineSegment();
            bottomRightLine.Point = new Point(157, 200);
            geksagonFigure.Segments.Add(bottomRightLine);

            // Правая сторона фигуры
            LineSegment topRightLine = new LineSegment();
            topRightLine.Point = new Point(200, 100);
            geksagonFigure.Segments.Add(topRightLine);

            // Правая сторона фигуры
            LineSegment fourthLine = new LineSegment();
            fourthLine.Point = new Point(157, 0);
            geksagonFigure.Segments.Add(fourthLine);

            LineSegment topLine = new LineSegment();
            topLine.Point = new Point(43, 0);
            geksagonFigure.Segments.Add(topLine);

            // Добавляем путь в геометрию
            geksagonGeometry.Figures.Add(geksagonFigure);

            // Задаем фигуре полученный геометрический путь
            geksagonPath.Data = geksagonGeometry;

            return geksagonPath;
        }

        /// <summary>
        /// Joins the same six corners as CreateGeksagonPath with counterclockwise arcs, visited in
        /// the same counterclockwise screen order, so each edge becomes an outward half-circle
        /// petal.
        /// </summary>
        public static Shape CreateSixFlowerPath()
        {
            //Создание фигуры
            Path sixFlowerPath = new Path();
            //Создание геометрического пути для рисования фигуры
            sixFlowerPath.Stretch = Stretch.Fill;
            PathGeometry sixFlowerGeometry = new PathGeometry();
            PathFigure sixFlowerFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            sixFlowerFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            sixFlowerFigure.IsClosed = true;

            // Задаем начальную точку
            sixFlowerFigure.StartPoint = new Point(43, 0);

            // As in CreateFiveFlowerPath, r = 20 is below half of every chord (the shortest is
            // about 109). Each arc is therefore enlarged to a half circle, and changing r up to
            // about 54 leaves the shape unchanged.
            double r = 20.0;

            ArcSegment topLeftSegment = new ArcSegment();
            topLeftSegment.Size = new System.Windows.Size(r, r);
            topLeftSegment.SweepDirection = SweepDirection.Counterclockwise;
            topLeftSegment.Point = new System.Windows.Point(0, 100);
            sixFlowerFigure.Segments.Add(topLeftSegment);

            ArcSegment middleLeftSegment = new ArcSegment();
            middleLeftSegment.Size = new System.Windows.Size(r, r);
            middleLeftSegment.SweepDirection = SweepDirection.Counterclockwise;
            middleLeftSegment.Point = new Point(43, 200);
            sixFlowerFigure.Segments.Add(middleLeftSegment);

            ArcSegment bottomLeftSegment = new ArcSegment();
            bottomLeftSegment.Size = new System.Windows.Size(r, r);
            bottomLeftSegment.SweepDirection = SweepDirection.Counterclockwise;
            bottomLeftSegment.Point = new Point(157, 200);
            sixFlowerFigure.Segments.Add(bottomLeftSegment);

            ArcSegment bottomRightSegment = new ArcSegment();
            bottomRightSegment.Size = new System.Windows.Size(r, r);
            bottomRightSegment.SweepDirection = SweepDirection.Counterclockwise;
            bottomRightSegment.Point = new Point(200, 100);
            sixFlowerFigure.Segments.Add(bottomRightSegment);

            ArcSegment middleRightSegment = new ArcSegment();
            middleRightSegment.Size = new System.Windows.Size(r, r);
            middleRightSegment.SweepDirection = SweepDirection.Counterclockwise;
            middleRightSegment.Point = new Point(157, 0);
            sixFlowerFigure.Segments.Add(middleRightSegment);

            ArcSegment TopSegment = new ArcSegment();
            TopSegment.Size = new System.Windows.Size(r, r);
            TopSegment.SweepDirection = SweepDirection.Counterclockwise;
            TopSegment.Point = new Point(43, 0);
            sixFlowerFigure.Segments.Add(TopSegment);

            sixFlowerGeometry.Figures.Add(sixFlowerFigure);

            // Задаем фигуре полученный геометрический путь
            sixFlowerPath.Data = sixFlowerGeometry;

            return sixFlowerPath;
        }

        /// <summary>
        /// Rounded top made from one large arc, followed by two straight edges that meet at the tip
        /// (100,200).
        /// </summary>
        public static Shape CreateDropPath()
        {
            //Создание фигуры
            Path dropPath = new Path();
            //Создание геометрического пути для рисования фигуры
            dropPath.Stretch = Stretch.Fill;
            PathGeometry dropGeometry = new PathGeometry();
            PathFigure dropFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            dropFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            dropFigure.IsClosed = true;

            // Задаем начальную точку
            dropFigure.StartPoint = new Point(30, 140);

            // Верхний сегмент
            ArcSegment topSegment = new ArcSegment();
            // Radius 100 over the 140-wide chord from (30,140) to (170,140) puts the centre about
            // 71.4 above the chord, at (100,68.6), since the square root of 100² - 70² is about
            // 71.4. The large clockwise arc therefore spans x 0 to 200 and rises to about y =
            // -31.4. Stretch.Fill uses these bounds, not the 0 to 200 box.
            topSegment.IsLargeArc = true;
            topSegment.Size = new System.Windows.Size(100, 100);
            topSegment.SweepDirection = SweepDirection.Clockwise;
            topSegment.Point = new System.Windows.Point(170, 140);
            dropFigure.Segments.Add(topSegment);

            // Straight edge from the arc's right end at (170,140) down to the tip. The next
            // segment mirrors it back up to the arc's left end.
            LineSegment rightSegment = new LineSegment();
            rightSegment.Point = new Point(100, 200);
            dropFigure.Segments.Add(rightSegment);

            LineSegment leftSegment = new LineSegment();
            leftSegment.Point = new Point(30, 140);
            dropFigure.Segments.Add(leftSegment);

            // Добавляем путь в геометрию
            dropGeometry.Figures.Add(dropFigure);

            // Задаем фигуре полученный геометрический путь
            dropPath.Data = dropGeometry;

            return dropPath;
        }

        /// <summary>
        /// Twelve-corner star. Six outer tips, (100,0), (0,50), (0,150), (100,200), (200,150) and
        /// (200,50), alternate with six inner corners, (66,50), (33,100), (66,150), (134,150),
        /// (167,100) and (134,50).
        /// </summary>
        public static Shape CreateSixStarPath()
        {
            //Создание фигуры
            Path sixStarPath = new Path();
            //Создание геометрического пути для рисования фигуры
            sixStarPath.Stretch = Stretch.Fill;
            PathGeometry sixStarGeometry = new PathGeometry();
            PathFigure sixStarFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            sixStarFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            sixStarFigure.IsClosed = true;

            // Задаем начальную точку
            sixStarFigure.StartPoint = new Point(100, 0);

            // The segments alternate between an inner corner and an outer tip. The inner x values
            // mirror about 100 (66 and 134, 33 and 167), which keeps the star symmetric.
            LineSegment level1Left = new LineSegment();
            level1Left.Point = new Point(66, 50);
            sixStarFigure.Segments.Add(level1Left);

            LineSegment level1LowLeft = new LineSegment();
            level1LowLeft.Point = new Point(0, 50);
            sixStarFigure.Segments.Add(level1LowLeft);

            LineSegment level1Right = new LineSegment();
            level1Right.Point = new Point(33, 100);
            sixStarFigure.Segments.Add(level1Right);

            LineSegment level1LowRight = new LineSegment();
            level1LowRight.Point = new Point(0, 150);
            sixStarFigure.Segments.Add(level1LowRight);

            LineSegment level2Left = new LineSegment();
            level2Left.Point = new Point(66, 150);
            sixStarFigure.Segments.Add(level2Left);

            LineSegment level2LowLeft = new LineSegment();
            level2LowLeft.Point = new Point(100, 200);
            sixStarFigure.Segments.Add(level2LowLeft);

            LineSegment level2Right = new LineSegment();
            level2Right.Point = new Point(134, 150);
            sixStarFigure.Segments.Add(level2Right);

            LineSegment level2LowRight = new LineSegment();
            level2LowRight.Point = new Point(200, 150);
            sixStarFigure.Segments.Add(level2LowRight);

            LineSegment level3Left = new LineSegment();
            level3Left.Point = new Point(167, 100);
            sixStarFigure.Segments.Add(level3Left);

            LineSegment level3LowLeft = new LineSegment();
            level3LowLeft.Point = new Point(200, 50);
            sixStarFigure.Segments.Add(level3LowLeft);

            LineSegment level3Right = new LineSegment();
            level3Right.Point = new Point(134, 50);
            sixStarFigure.Segments.Add(level3Right);

            // The twelfth segment returns to the start tip (100,0), so all six tips are drawn
            // before the figure closes.
            LineSegment level3LowRight = new LineSegment();
            level3LowRight.Point = new Point(100, 0);
            sixStarFigure.Segments.Add(level3LowRight);

            sixStarGeometry.Figures.Add(sixStarFigure);

            // Задаем фигуре полученный геометрический путь
            sixStarPath.Data = sixStarGeometry;

            return sixStarPath;
        }

        /// <summary>
        /// Ten-corner five-pointed star. The outer tips (100,0), (0,77), (37,200), (163,200) and
        /// (200,77) alternate with the inner corners (77,77), (62,122), (100,150), (138,122) and
        /// (123,77).
        /// </summary>
        public static Shape CreateFiveStarPath()
        {
            //Создание фигуры
            Path fiveStarPath = new Path();
            //Создание геометрического пути для рисования фигуры
            fiveStarPath.Stretch = Stretch.Fill;
            PathGeometry fiveStarGeometry = new PathGeometry();
            PathFigure fiveStarFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            fiveStarFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            fiveStarFigure.IsClosed = true;

            // Задаем начальную точку
            fiveStarFigure.StartPoint = new Point(100, 0);

            // The side tips share y = 77 with the side corners of CreateUpOctagonPath. Every
            // right-hand x is 200 minus the matching left one (77 and 123, 62 and 138, 37 and
            // 163), so the star is symmetric about x = 100.
            LineSegment topLeft = new LineSegment();
            topLeft.Point = new Point(77, 77);
            fiveStarFigure.Segments.Add(topLeft);

            LineSegment leftTop = new LineSegment();
            leftTop.Point = new Point(0, 77);
            fiveStarFigure.Segments.Add(leftTop);

            LineSegment leftBottom = new LineSegment();
            leftBottom.Point = new Point(62, 122);
            fiveStarFigure.Segments.Add(leftBottom);

            LineSegment bottomLeft = new LineSegment();
            bottomLeft.Point = new Point(37, 200);
            fiveStarFigure.Segments.Add(bottomLeft);

            // The bottom inner corner lies on the axis of symmetry, x = 100, between the two lower
            // tips at y = 200.
            LineSegment level = new LineSegment();
            level.Point = new Point(100, 150);
            fiveStarFigure.Segments.Add(level);

            LineSegment bottomRight = new LineSegment();
            bottomRight.Point = new Point(163, 200);
            fiveStarFigure.Segments.Add(bottomRight);

            LineSegment rightBottom = new LineSegment();
            rightBottom.Point = new Point(138, 122);
            fiveStarFigure.Segments.Add(rightBottom);

            LineSegment rightTop = new LineSegment();
            rightTop.Point = new Point(200, 77);
            fiveStarFigure.Segments.Add(rightTop);

            LineSegment topRight = new LineSegment();
            topRight.Point = new Point(123, 77);
            fiveStarFigure.Segments.Add(topRight);

            LineSegment top = new LineSegment();
            top.Point = new Point(100, 0);
            fiveStarFigure.Segments.Add(top);

            fiveStarGeometry.Figures.Add(fiveStarFigure);

            // Задаем фигуре полученный геометрический путь
            fiveStarPath.Data = fiveStarGeometry;

            return fiveStarPath;
        }

        /// <summary>
        /// Square whose top-left and bottom-right corners are rounded with quarter circles of
        /// radius r, while the other two corners stay sharp.
        /// </summary>
        public static Shape CreateLeafPath()
        {
            //Создание фигуры
            Path leafPath = new Path();
            //Создание геометрического пути для рисования фигуры
            leafPath.Stretch = Stretch.Fill;
            PathGeometry leafGeometry = new PathGeometry();
            PathFigure leafFigure = new PathFigure();

            //Обозначаем, что тело фигуры закрашенно
            leafFigure.IsFilled = true;

            //Обозначаем, что фигура замкнута
            leafFigure.IsClosed = true;

            // Sets both corner radii and how far the straight sides are cut back. With r = 70, the
            // left side runs from y 200 up to 70 and the right side from y 0 down to 130.
            double r = 70.0;

            // Задаем начальную точку
            leafFigure.StartPoint = new Point(0, 200);

            LineSegment lefLine = new LineSegment();
            lefLine.Point = new Point(0,r);
            leafFigure.Segments.Add(lefLine);

            // Quarter circle from (0,70) to (70,0), centred on (70,70). The chord of about 99 fits
            // within the 140 diameter, so the radius is used as given, and the small clockwise arc
            // rounds the corner outward.
            ArcSegment topSegment = new ArcSegment();
            topSegment.IsLargeArc = false;
            topSegment.Size = new System.Windows.Size(r, r);
            topSegment.SweepDirection = SweepDirection.Clockwise;
            topSegment.Point = new System.Windows.Point(r, 0);
            leafFigure.Segments.Add(topSegment);

            LineSegment rightLine = new LineSegment();
            rightLine.Point = new Point(200, 0);
            leafFigure.Segments.Add(rightLine);

            LineSegment backTopLine = new LineSegment();
            // Using 200 - r makes the bottom-right rounding the same size as the top-left. The
            // side stops at y = 130, and the arc ends at (130,200) around the centre (130,130).
            backTopLine.Point = new Point(200, 200 - r);
            leafFigure.Segments.Add(backTopLine);

            ArcSegment bottomSegment = new ArcSegment();
            bottomSegment.IsLargeArc = false;
            bottomSegment.Size = new System.Windows.Size(r, r);
            bottomSegment.SweepDirection = SweepDirection.Clockwise;
            bottomSegment.Point = new System.Windows.Point(200 - r, 200);
            leafFigure.Segments.Add(bottomSegment);

            LineSegment backBottomLine = new LineSegment();
            // Bottom edge back to the start point (0,200), which forms the sharp bottom-left
            // corner.
            backBottomLine.Point = new Point(0, 200);
            leafFigure.Segments.Add(backBottomLine);

            // Добавляем путь в геометрию
            leafGeometry.Figures.Add(leafFigure);

            // Задаем фигуре полученный геометрический путь
            leafPath.Data = leafGeometry;

            return leafPath;
        }

        /// <summary>
        /// Members are numbered 0 through 13 with no gaps, one for each case in CreatePath. An int
        /// converted to ShapeType selects the shape with that number, so 5 gives UpOctagon, and any
        /// number outside 0 to 13 makes CreatePath return null.
        /// </summary>
        public enum ShapeType
        {
            Rect = 0,
            Ellipse = 1,
            Heart = 2,
            UpTriangle = 3,
            DownTriangle = 4,
            UpOctagon = 5,
            DownOctagon = 6,
            FiveFlower = 7,
            Geksagon = 8,
            SixFlower = 9,
            Drop = 10,
            SixStar = 11,
            FiveStar = 12,
            Leaf = 13,
        }
    }
}
